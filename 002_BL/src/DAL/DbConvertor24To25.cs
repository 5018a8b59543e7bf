/*
 * Upgrades the database from 0.24 to 0.25. It drops the FacebookAccount table and the
 * FacebookAccountID column of Source, deletes the FacebookAppId and FacebookAppSecret keys, and
 * adds an unencrypted FacebookUrl key. The steps run in order on one context, and a failing DROP
 * or ALTER stops the rest.
 */
using System.Data.Common;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;

namespace DAL
{
    class DbConvertor24To25 : DbConvertorBase
    {
        public DbConvertor24To25()
        {
            vOld = "0.24";
            vNew = "0.25";
        }

        protected override void ExecuteQueries(DbContext dbContext)
        {
            string dbCmdSql;

            //(1.)Drop table [FacebookAccount]
            dbCmdSql = "DROP TABLE [FacebookAccount];";
            using (DbCommand dbCmd = dbContext.CreateDbCommand(dbCmdSql))
            {
                dbCmd.ExecuteNonQuery();
            }


            //(2.)Drop column [FacebookAccountID] in table [Source]
            dbCmdSql = "ALTER TABLE [Source] DROP COLUMN [FacebookAccountID];";
            // Drops the column of Source that referred to the table dropped in the step before.
            using (DbCommand dbCmd = dbContext.CreateDbCommand(dbCmdSql))
            {
                dbCmd.ExecuteNonQuery();
            }



            //(3.)delete record FacebookAppId
            MainConfiguration.DeleteKey("FacebookAppId", dbContext);


            //(4.)delete record FacebookAppSecret
            MainConfiguration.DeleteKey("FacebookAppSecret", dbContext);


            //(5.)insert new record FacebookUrl
            DTO.MainConfiguration dtoNew = new DTO.MainConfiguration();
            dtoNew.Encrypted = false;
            dtoNew.Key = DTO.Enums.MainConfigKey.FacebookUrl.ToString();
            dtoNew.Value = "https://connect-api.example/getPosts/";

            //insert...
            if (!MainConfiguration.KeyExists(dtoNew.Key, dbContext))
            {
                // Inserts only when the key is absent, so an existing FacebookUrl value is left as
                // it is.
                MainConfiguration.Insert(dtoNew, dbContext);
            }
        }
    }
}
