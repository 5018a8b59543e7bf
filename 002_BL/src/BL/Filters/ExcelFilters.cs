using System;
using System.IO;
using System.Threading;
using BL.Transformations;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Filters
{
    /// <summary>
    /// ExcelToPicture: the sheet is drawn into a picture (Do_Xls2Picture), the picture filters
    /// are applied, and the result goes to the destination, as WebpageFilters does for a page.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class ExcelFilters
    {
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, DTO.RealSource realSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            string localCacheDir = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;

            string targetFileName;
            if (!accessSource.Esi)
                targetFileName = Common.ApplyWildcardNaming(realSource.SourcePath, dtoTransformation.FileName, realSource.SourceNumber);
            else targetFileName = Common.ApplyEsiNaming(realSource.SourcePath, realSource);
            if (!Path.HasExtension(targetFileName))
                targetFileName += ".jpg";

            realSource.TargetPath = Path.Combine(localCacheDir, targetFileName);
            string tempFilePath = Path.ChangeExtension(Path.GetTempFileName(), ".png");
            try
            {
                string err = new Do_Xls2Picture(dtoTransformation, token).Start(accessSource, dtoTransformation.Id, realSource.SourcePath, tempFilePath);
                if (!err.IsNullOrBlanc())
                    throw new ApplicationException(err);
                MediaFilters.ApplyFilterSteps(tempFilePath, realSource.TargetPath, dtoTransformation, token);
                realSource.TargetPath = Transformation.MoveToDestinationFolder(dtoTransformation, realSource.TargetPath, targetFileName);
            }
            finally
            {
                File.Delete(tempFilePath);
            }
            return realSource.TargetPath;
        }
    }
}
