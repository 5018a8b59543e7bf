using System;
using System.Runtime.InteropServices;

namespace BL.Transformations
{
    /// <summary>
    /// The Win32 RECT and the COM IViewObject interface that NativeMethods.GetImage draws with.
    /// </summary>
    public static partial class NativeMethods
    {
        /// <summary>
        /// Field order and types must match the Win32 RECT layout, four 32-bit ints in the order
        /// left, top, right, bottom.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [ComImport, Guid("0000010d-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IViewObject
        {
            /// <summary>
            /// PreserveSig hands back the HRESULT as the int instead of throwing. Declaration order
            /// is the vtable order, so Draw must stay first.
            /// </summary>
            [PreserveSig]
            int Draw(int dwDrawAspect, int lindex, IntPtr pvAspect, IntPtr ptd, IntPtr hdcTargetDev, IntPtr hdcDraw, ref RECT lprcBounds, IntPtr lprcWBounds, IntPtr pfnContinue, int dwContinue);
        }
    }
}
