using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BL.Transformations

{
    /// <summary>
    /// Native class used to capture a native GDI object for an ActiveX at runtime.
    /// </summary>
    [ComVisibleAttribute(false)]
    public static partial class NativeMethods
    {
        /// <summary>
        /// Draws the native image of the object onto the destination image.
        /// </summary>
        /// <param name="obj">It is a IViewObject instance that you would like to get native image.</param>
        /// <param name="destination">Destination image</param>
        /// <param name="backgroundColor">Background color. Use Color.Transparent if you would like to get png format image with transparent background color.</param>
        public static void GetImage(object obj, Image destination, Color backgroundColor)
        {
            using (Graphics g = Graphics.FromImage(destination))
            {
                IntPtr pHdc = IntPtr.Zero;
                RECT rect = new RECT();
                rect.Left = 0;
                rect.Top = 0;
                // Right and Bottom equal the image size, so the control draws over the whole
                // destination.
                rect.Right = destination.Width;
                rect.Bottom = destination.Height;
                // The clear has to happen before GetHdc, because Graphics calls are not allowed
                // while the HDC is held.
                g.Clear(backgroundColor);

                try
                {
                    // The as-cast yields null for an object that is not an IViewObject, and the
                    // call then throws; the finally block still releases the DC.
                    pHdc = g.GetHdc();
                    // IViewObject represent a Control which has the ability to draw onto a native GDI DC.
                    (obj as IViewObject).Draw(
                        1,
                        -1,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        pHdc,
                        ref rect,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        0);
                }
                finally
                {
                    // The HDC must be released before the Graphics is disposed, or the drawing is
                    // not flushed into the image.
                    if (pHdc != IntPtr.Zero)
                        g.ReleaseHdc(pHdc);
                }
            }
        }
    }
}
