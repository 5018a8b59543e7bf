using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace BL
{
    /// <summary>
    /// Base exception that records the method that created it, for debugging.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class MyException : ApplicationException
    {
        public string DebugInfo { get; private set; }

        protected MyException(string message) : base(message)
        {
            DebugInfo = GetCurrentMethod();
        }

        protected MyException(string message, Exception inner) : base(message, inner)
        {
            DebugInfo = GetCurrentMethod();
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 1 is the caller. Without a
        /// debug PDB the line number is 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentMethod()
        {
            var st = new StackTrace();
            var sf = st.GetFrame(1);

            return sf.GetMethod().Name + " (" + sf.GetFileLineNumber() + ")";
        }
    }
}
