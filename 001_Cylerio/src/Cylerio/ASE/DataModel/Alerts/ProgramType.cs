using System;

namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// The program a group or alert belongs to: MS, AS, both, or all.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ProgramType
    {
        All,
        MS,
        AS,
        MS_AS
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class ProgramTypeConvertor
    {
        public static string ToString(ProgramType programType)
        {
            return programType.ToString();
        }

        public static ProgramType ToEnum(string programType)
        {
            return (ProgramType)Enum.Parse(typeof(ProgramType), programType, true);
        }
    }
}
