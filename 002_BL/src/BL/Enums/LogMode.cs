/*
 * Log targets as combinable bit flags in a short; UserInterface | Database is 3, and Off means
 * none.
 */
using System;
using System.Runtime.InteropServices;

namespace BL.Enums
{
  [Flags, ComVisible(false)]
  public enum LogMode : short
  {
    Off = 0,
    UserInterface = 1,
    Database = 2,
    WindowsEventLog = 4
  }
}
