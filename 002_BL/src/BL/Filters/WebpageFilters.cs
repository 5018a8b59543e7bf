using System;
using System.IO;
using System.Linq;
using System.Threading;
using BL.Transformations;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Filters
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class WebpageFilters
    {
        // the extensions a picture target keeps (ExcelFilters too); any other name gets ".jpg"
        internal static readonly string[] PictureExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".raw", ".tif", ".tiff" };

        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource,  DTO.RealSource realSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // Only the transformation's source list is checked; realSource itself is not.
            if (dtoTransformation.Sources.Count == 0)
            {
                throw new ApplicationException("No source");
            }

            string localCacheDir = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;

            // Used only for ESI naming.
            string baseFileName = Common.CreateValidFilename(realSource.SourcePath, '_');
            string targetFileName;
            if (! accessSource.Esi)
                targetFileName = Common.ApplyWildcardNaming(realSource.SourcePath, dtoTransformation.FileName, realSource.SourceNumber);
            else targetFileName = Common.ApplyEsiNaming(baseFileName, realSource);

            // ".jpg" is appended, not substituted, e.g. "page.html" becomes "page.html.jpg".
            // "x.PNG" is kept because the comparison is case-insensitive.
            if (! Path.HasExtension(targetFileName ) || !PictureExtensions.Contains(Path.GetExtension(targetFileName).ToLowerInvariant() ) )
               targetFileName += ".jpg";

            realSource.TargetPath = Path.Combine(localCacheDir, targetFileName);
            // Holds the rendered picture before the media filters run. The finally block always
            // deletes it, even on failure.
            string tempFilePath = System.IO.Path.GetTempFileName();
            try
            {
                // Start returns error text rather than throwing; any non-blank text aborts the
                // transformation.
                string err = new Do_Html2Picture(dtoTransformation, token).Start(realSource.SourcePath, tempFilePath, accessSource);
                if ( !err.IsNullOrBlanc())
                    throw new ApplicationException( err );
                MediaFilters.ApplyFilterSteps(tempFilePath, realSource.TargetPath, dtoTransformation, token);
                realSource.TargetPath = Transformation.MoveToDestinationFolder(dtoTransformation, realSource.TargetPath, targetFileName);
            }
            finally
            {
               File.Delete( tempFilePath);
            }

            return realSource.TargetPath;
        }
    }
}
