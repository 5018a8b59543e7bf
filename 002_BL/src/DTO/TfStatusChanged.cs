/*
 * Event handler shape for status changes, taking a sender and EventArgs.
 */
using System;
using System.Runtime.InteropServices;

namespace DTO
{
  [ComVisible(false)]
  public delegate void TfStatusChanged(object sender, EventArgs e);
}
