/*
 * Severity levels as distinct powers of two from 1 to 64; with no zero member,
 * default(SeverityFlag) names none.
 */
using System.Runtime.InteropServices;

namespace BL.Enums
{
  [ComVisible(false)]
  public enum SeverityFlag : short
  {
    DebugInfo = 1,
    Feedback = 2,
    Information = 4,
    Warning = 8,
    FatalOnTransformationLevel = 16,
    FatalOnJobLevel = 32,
    FatalOnApplicationLevel = 64
  }
}
