/*
 * Describes a web image job that also carries a sheet name plus a minimum and a maximum kept as
 * strings. Both constructors copy every base job setting first and then store these three values.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public partial class ExcelJob : WebImageJob
    {
        public string SheetName { get => sheetName; set => sheetName = value; }
        public string Minimum { get => minimum; set => minimum = value; }
        public string Maximum { get => maximum; set => maximum = value; }

        public ExcelJob()
        {
        }

        /// <summary>
        /// Takes the crop flag and rectangle from the given job itself.
        /// </summary>
        public ExcelJob(WebImageJob nfsJob, string sheetName, string minimum, string maximum) : base(nfsJob, nfsJob.CutImage, nfsJob.Rectangle)
        {
            this.sheetName = sheetName;
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public ExcelJob(NewsfeedServerJob nfsJob, bool cutImage, System.Drawing.Rectangle rectangle, string sheetName, string minimum, string maximum) : base(nfsJob, cutImage, rectangle)
        {
            this.sheetName = sheetName;
            this.minimum = minimum;
            this.maximum = maximum;
        }
    }
}
