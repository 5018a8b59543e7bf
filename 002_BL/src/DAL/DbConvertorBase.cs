using System;
using System.IO;
using System.Runtime.InteropServices;
using DTO;
using DatabaseType = DTO.Enums.DatabaseType;

namespace DAL
{
    /// <summary>
    /// One upgrade step of the database from vOld to vNew, for the steps from 0.21 on. Convert
    /// works like the inline ConvertXXXToYYY steps of DataBaseSupport: an Access file is copied
    /// first, the step's queries run, the new DatabaseVersion is written in the same try block, and
    /// on any error the Access copy is put back. Other database types get no backup and no undo.
    /// </summary>
    [ComVisible(false)]
    abstract class DbConvertorBase
    {
        protected string vOld;
        protected string vNew;

        protected abstract void ExecuteQueries(DbContext dbContext);

        /// <summary>
        /// Returns true when the step ran; on failure dbInfo.CheckResult tells why.
        /// </summary>
        public bool Convert(DbInfo dbInfo)
        {
            bool isAccess = dbInfo.DatabaseType == DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007;
            // Create a backup-file
            string backupFile = "";
            if (isAccess)
            {
                backupFile = Path.GetTempPath() + Guid.NewGuid().ToString() + Path.GetExtension(dbInfo.DataSource);
                try
                {
                    File.Copy(dbInfo.DataSource, backupFile);
                }
                catch (Exception ex)
                {
                    dbInfo.CheckResult = "Error converting database from " + vOld + " to " + vNew + ". Error creating backup-file: " + ex.Message;
                    File.Delete(backupFile);
                    return false;
                }
            }

            // Alter database-tables
            using (DbContext dbContext = new DbContext(dbInfo.DatabaseType, dbInfo.ConnectionString))
            {
                try
                {
                    ExecuteQueries(dbContext);
                    DataBaseSupport.UpdateDbVersion(vNew, dbContext);
                }
                catch (Exception ex)
                {
                    dbInfo.CheckResult = "Error converting database from " + vOld + " to " + vNew + ". Error altering database: " + ex.Message;
                    if (isAccess)
                    {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile, dbInfo.DataSource, true);
                    }
                    return false;
                }
                finally
                {
                    if (isAccess)
                    {
                        File.Delete(backupFile);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the key only when it does not already exist; an existing value is never
        /// overwritten. An encrypted value is passed already encrypted.
        /// </summary>
        protected void InsertNewMainConfiguration(DbContext dbContext, string key, string value, bool encrypted)
        {
            if (!MainConfiguration.KeyExists(key, dbContext))
            {
                MainConfiguration.Insert(new DTO.MainConfiguration { Key = key, Value = value, Encrypted = encrypted }, dbContext);
            }
        }
    }
}
