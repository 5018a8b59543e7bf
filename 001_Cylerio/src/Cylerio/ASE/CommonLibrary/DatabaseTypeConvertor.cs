using System;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.CommonLibrary
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class DatabaseTypeConvertor
    {
        /// <summary>
        /// Maps a database type name ("MySQL", "MSSQL", "Access"…, any case) to the enum; an
        /// unknown name throws.
        /// </summary>
        public static DatabaseType ToEnum(string databaseType)
        {
            DatabaseType result;
            if (databaseType == null || !Enum.TryParse(databaseType.Trim(), true, out result) || !Enum.IsDefined(typeof(DatabaseType), result))
                throw new ArgumentException("Unknown database type: " + databaseType);
            return result;
        }
    }
}
