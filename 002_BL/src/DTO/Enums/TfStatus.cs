/*
 * Run states, from Idle and WaitingToStart through Running to outcomes such as Ready, TimedOut,
 * Canceled and FatalException; default(TfStatus) is Idle.
 */
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum TfStatus
  {
    Idle = 0,
    WaitingToStart = 1,
    Running = 2,
    Ready = 3,
    TimedOut = 4,
    EndedExceptionally = 5,
    Repaired = 6,
    Canceled = 7,
    Invalid = 8,
    Unknown = 9,
    Skipped = 10,
    ReadyWithIssues = 11,
    FatalException = 12
  }
}
