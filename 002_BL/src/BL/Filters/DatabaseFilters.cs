using DAL;
using DTO.Enums;
using System;
using System.Data;
using System.IO;
using System.Threading;

namespace BL.Filters
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class DatabaseFilters
    {
        /// <summary>
        /// Only the first filter of the transformation is read. The XML is written straight into
        /// the destination directory when it is directly accessible, otherwise into the cache
        /// directory, and then moved.
        /// </summary>
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            DTO.Filter filter = dtoTransformation.Filters[0];
            string localCacheDir = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;

            string targetPath = Path.Combine(localCacheDir, dtoTransformation.FileName);

            ApplyFilterReadDatabase(accessSource, filter, targetPath, token);

            // The returned value is the path after the move, not the local path the XML was
            // written to.
            targetPath = Transformation.MoveToDestinationFolder(dtoTransformation, targetPath, dtoTransformation.FileName);

            return targetPath;
        }

        private static void ApplyFilterReadDatabase( DTO.Source source, DTO.Filter filter, string targetPath, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            DTO.Property propSqlString = filter.GetPropertyByEnum( PropertyDefName.DbSqlSelect );
            DTO.Property tableTagProperty = filter.GetPropertyByEnum( PropertyDefName.DbTableTag );

            string sqlString = propSqlString == null ? "" : propSqlString.PropertyValue;

            string tableTag = tableTagProperty == null ? "" : tableTagProperty.PropertyValue;
            // Wraps the query as a derived table, so the SQL must be a single SELECT. Trailing
            // semicolons are stripped first because a terminator inside the parentheses is
            // invalid, e.g. "SELECT a FROM t;" becomes "SELECT * FROM ( SELECT a FROM t ) as
            // alias_npms".
            sqlString = "SELECT * FROM ( " + sqlString.TrimEnd(';') + " ) as alias_npms";

            System.Data.DataTable dataTable = DAL.DataBaseSupport.GetDataTable(source.DatabaseTypeAsEnum, source.Server,
              source.ServerPort.GetValueOrDefault(),

                source.Database, source.DatabasePassword,
                source.Workgroupfile, source.UserId, source.PassWord, sqlString, source.TimeoutSec);

            // WriteXml uses TableName as the element name of every row.
            dataTable.TableName = tableTag;
            dataTable.WriteXml(targetPath);
        }
    }
}
