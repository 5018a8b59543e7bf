/*
 * Starts a background STA thread that renders the page at uri into target through
 * NpLib.Html2Picture. Any exception from the render is stored in threadException instead of
 * propagating, and Execute returns without waiting for the thread.
 */
using DotNetRun;
using DTO;
using DTO.Enums;
using DTO.Helpers;
using System;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using static NpLib.Html2Picture;

namespace BL.Transformations
{
    class Do_Html2Picture: Runable
    {
        public void Execute(
            Common.ExceptionHandler handleExceptionByThread)
        {

            thread = new Thread(() =>
            {
                try
                {
                    NpLib.Html2Picture.GetImageFromUri(uri, target, accessSource);
                }
                catch (Exception exc)
                {
                    threadException = exc;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
