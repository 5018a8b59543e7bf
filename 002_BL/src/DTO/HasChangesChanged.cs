using System;
using System.Runtime.InteropServices;

namespace DTO
{
  /// <summary>
  /// Raised by ChangeDetector when HasChanges flips; the sender is the DTO the detector belongs to.
  /// </summary>
  [ComVisible(false)]
  public delegate void HasChangesChanged(object sender, EventArgs e);
}
