using System;
using System.IO;
using System.Linq;
using System.Threading;
using BL.Transformations;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Filters
{
    /// <summary>
    /// ExcelToPicture: Do_Xls2Picture draws the sheet (ExcelView filter) into a picture, the picture
    /// filters are applied to it and the result goes to the destination, as WebpageFilters does for
    /// a page.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class ExcelFilters
    {
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, DTO.RealSource realSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            string workFolder = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;

            string targetFileName;
            if (!accessSource.Esi)
                targetFileName = Common.ApplyWildcardNaming(realSource.SourcePath, dtoTransformation.FileName, realSource.SourceNumber);
            else
                targetFileName = Common.ApplyEsiNaming(realSource.SourcePath, realSource);

            // The picture cannot keep the workbook's extension: a name without a picture extension
            // gets ".jpg", e.g. "sales.xls" becomes "sales.xls.jpg".
            if (!WebpageFilters.PictureExtensions.Contains(Path.GetExtension(targetFileName).ToLowerInvariant()))
                targetFileName += ".jpg";

            realSource.TargetPath = Path.Combine(workFolder, targetFileName);

            // Not created beforehand: Do_Xls2Picture takes an existing file as the proof of success.
            string sheetPicture = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            try
            {
                string err = new Do_Xls2Picture(dtoTransformation, token).Start(accessSource, dtoTransformation.Id, realSource.SourcePath, sheetPicture);
                if (!err.IsNullOrBlanc())
                    throw new ApplicationException(err);
                MediaFilters.ApplyFilterSteps(sheetPicture, realSource.TargetPath, dtoTransformation, token);
                realSource.TargetPath = Transformation.MoveToDestinationFolder(dtoTransformation, realSource.TargetPath, targetFileName);
            }
            finally
            {
                File.Delete(sheetPicture);
            }

            return realSource.TargetPath;
        }
    }
}
