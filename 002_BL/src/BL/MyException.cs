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
        /// NoInlining keeps this method as its own stack frame, so frame 1 is the caller; constructors of
        /// MyException types above it are skipped. Without a
        /// debug PDB the line number is 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentMethod()
        {
            var st = new StackTrace();
            int i = 1;
            while (i < st.FrameCount - 1 && st.GetFrame(i).GetMethod() is System.Reflection.ConstructorInfo
                   && typeof(MyException).IsAssignableFrom(st.GetFrame(i).GetMethod().DeclaringType))
                i++;
            var sf = st.GetFrame(i);

            return sf.GetMethod().Name + " (" + sf.GetFileLineNumber() + ")";
        }
    }
}
