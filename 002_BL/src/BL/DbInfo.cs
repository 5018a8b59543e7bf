/*
 * Business-layer entry point for database information. Reads, saves, conversion and table creation
 * are passed straight to DAL.DataBaseSupport. The only logic it adds is mapping a configured
 * connection string to a DatabaseType through the entry's name. GetConnectionStringSettingses
 * applies the same name test as GetDbInfo(ConnectionStringSettings), so any entry it returns gets
 * past that test.
 */
using DAL;
using DTO;
using DTO.Enums;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace BL
{
    public static class DbInfo
    {
        public static DTO.DbInfo GetDbInfo()
        {
            return DAL.DataBaseSupport.GetDbInfo();
        }

        /// <summary>
        /// creates a dbinfo with the values from the connectionstringsettings;
        /// (gets the dbType from the connectionString.Name)
        /// </summary>
        public static DTO.DbInfo GetDbInfo(ConnectionStringSettings connectionStringSettings)
        {
            DatabaseType databaseType;
            DTO.DbInfo result;
            // The name match ignores case, so an entry named "access" resolves to
            // DatabaseType.Access.
            if (System.Enum.TryParse<DatabaseType>(connectionStringSettings.Name, ignoreCase: true, result: out databaseType))
            {
                result = DataBaseSupport.GetDbInfo(databaseType, connectionStringSettings.ConnectionString);
            }
            else
            {
                // No DAL call is made here, so the returned Access-typed object is only a carrier
                // for the error; callers must read CheckResult rather than trust the type.
                result = new DTO.DbInfo(DatabaseType.Access) { CheckResult = "Databasetype not supported [" + connectionStringSettings.Name + "]" };
            }
            return result;
        }

        /// <summary>
        /// With the default empty connectString, the DAL receives "" and decides how to handle it.
        /// </summary>
        public static DTO.DbInfo GetDbInfo(DatabaseType databaseType, string connectString = "")
        {
            return DataBaseSupport.GetDbInfo(databaseType, connectString);
        }

        public static DTO.DbInfo SaveDbInfo(DTO.DbInfo dbInfo)
        {
            return DataBaseSupport.SaveDbInfo(dbInfo);
        }

        public static void TryConvert(ref DTO.DbInfo  dbInfo)
        {
            // The first argument is always false here; because the DbInfo is passed by ref, the
            // caller's variable may be replaced.
            DataBaseSupport.TryConvert(false, ref dbInfo);
        }

        public static List<ConnectionStringSettings> GetConnectionStringSettingses()
        {
            List<ConnectionStringSettings> result = new List<ConnectionStringSettings>();
            // Entries whose names are not DatabaseType members are dropped and never reach
            // callers.
            foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
            {
                DatabaseType databaseType;
                if (System.Enum.TryParse<DatabaseType>(settings.Name, ignoreCase: true, result: out databaseType))
                {
                    result.Add(settings);
                }
            }
            return result;
        }

        public static void CreateDbTables(DTO.DbInfo dbInfo)
        {
            DataBaseSupport.CreateDbTables(dbInfo);
        }
    }
}
