/*
 * Upgrades the database from 0.23 to 0.24. It creates the ExecutedItem table, holding a
 * transformation ID, a unique ID of up to 255 characters and an execution date, and then drops
 * FacebookPermission. Both statements run on the given context without a try block, so a failure
 * in either propagates to the caller.
 */
using System;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;
using System.Data.Common;

namespace DAL
{
    class DbConvertor23To24 : DbConvertorBase
    {
        public DbConvertor23To24()
        {
            vOld = "0.23";
            vNew = "0.24";
        }

        protected override void ExecuteQueries(DbContext dbContext)
        {
            //(1.)Create table [ExecutedItem]
            //(2.)drop facebookpermission

            //(1.)Create table [ExecutedItem]
            string dbCmdSql = null;
            // Only the auto-increment key syntax and the integer type name differ: IDENTITY on SQL
            // Server, AUTO_INCREMENT on MySQL, and AUTOINCREMENT with Long on Access.
            if (dbContext.CurrentDatabaseType == DatabaseType.MsSql)
            {
                dbCmdSql = "CREATE TABLE [ExecutedItem] (ID int NOT NULL IDENTITY(1,1), TransformationID int NOT NULL, UniqueID nvarchar(255) NOT NULL, ExecutionDate DateTime NOT NULL, PRIMARY KEY(ID));";
            }
            else if (dbContext.CurrentDatabaseType == DatabaseType.MySql)
            {
                dbCmdSql = "CREATE TABLE [ExecutedItem] (ID int NOT NULL AUTO_INCREMENT, TransformationID int NOT NULL, UniqueID varchar(255) NOT NULL, ExecutionDate DateTime NOT NULL, PRIMARY KEY(ID));";
            }
            else //Access/OleDb
            {
                dbCmdSql = "CREATE TABLE [ExecutedItem] (ID AUTOINCREMENT PRIMARY KEY, TransformationID Long NOT NULL, UniqueID varchar(255) NOT NULL, ExecutionDate datetime NOT NULL);";
            }

            using (DbCommand dbCmd = dbContext.CreateDbCommand(dbCmdSql))
            {
                dbCmd.ExecuteNonQuery();
            }

            //(2.)drop facebookpermission
            using (DbCommand dbCmd = dbContext.CreateDbCommand("DROP TABLE FacebookPermission;"))
            {
                // Runs only after the CREATE has succeeded, because an exception from the first
                // statement skips this one.
                dbCmd.ExecuteNonQuery();
            }
        }
    }
}
