/*
 * Excel2Picture.FilterCheckSyntax sends a LocalFolder filter to its own checker and does nothing
 * for any other filter kind. Do_Xls2Picture.Execute renders localSource into target through
 * NpLib.Excel2Picture on a background STA thread. It keeps any exception in threadException and
 * returns without waiting for the thread.
 */
using DotNetRun;
using DTO;
using DTO.Helpers;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula.Functions;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using OfficeOpenXml;
using System;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

namespace BL.Transformations
{
    static partial class Excel2Picture
    {
        public static void FilterCheckSyntax(
            DTO.Job job,
            DTO.Transformation transformation,
            DTO.Filter filter,
            int idxFilter, 
            DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {
            switch (filter.FilterDef.FilterDefNameAsEnum)
            {
                case DTO.Enums.FilterDefName.LocalFolder:
                    FilterCheckSyntax_LocalFolder(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;
            };



        }
    }


    class Do_Xls2Picture:Runable
    {
        public void Execute(Common.ExceptionHandler handleExceptionByThread)
        {


            thread = new Thread(() =>
            {
                try
                {
                    NpLib.Excel2Picture.GetImageFromXls(localSource, target);
                }
                catch (Exception exc)
                {
                    threadException = exc;
                }
            });
            // STA is set before Start, because a thread's apartment state cannot be changed once
            // it is running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
    }

}
