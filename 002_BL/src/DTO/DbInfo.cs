/*
 * Describes one database connection and the results of checking it; DatabaseType is derived from
 * ConnectionName each time it is read, not stored.
 */
using System;
using System.Runtime.InteropServices;
using DTO.Enums;

namespace DTO
{
    [ComVisible(false)]
    public class DbInfo
    {
        public string CheckResult = "unchecked";
        public string ConnectionName { get; set; }

        /// <summary>
        /// Parses ConnectionName ignoring case and throws ArgumentException when the name matches
        /// no member or is null. Enum.TryParse also accepts numeric text, even for values that are
        /// not defined. The constructor stores an enum name, so a fresh instance parses until
        /// ConnectionName is reassigned.
        /// </summary>
        public DatabaseType DatabaseType
        {
            get
            {
                if (Enum.TryParse(ConnectionName, true,  out DatabaseType databaseType))
                {
                    return databaseType;
                }

                throw new ArgumentException("Invalid ConnectionName: "+ConnectionName+" - DbInfo has not been initialized");

            }

        }
        public string ConnectionString;
        public string ProviderName;
        public string Provider;

        public string Server;
        public int ServerPort;
        public string InitialCatalog;
        public string DataSource;
        public string DatabasePassword;
        public string WorkgroupFile;
        public string UserId;
        public string Password;
        public string VersionRequired;
        public string VersionFound;
        public bool IsSaved = true;
        public bool DbFound = false;
        public bool DbCanBeOpened = false;
        public bool DbCanBeConverted = false;
        public bool DbValid = false;

        public DbInfo( DatabaseType databaseType )
        {
            ConnectionName = databaseType.ToString();
        }
    }
}
