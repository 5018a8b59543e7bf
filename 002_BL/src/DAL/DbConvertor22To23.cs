/*
 * Upgrades the database from 0.22 to 0.23 by inserting the InternetCacheDirectory
 * main-configuration key with a fixed default path, passing false as the last argument.
 */
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;

namespace DAL
{
    class DbConvertor22To23 : DbConvertorBase
    {
        public DbConvertor22To23()
        {
            vOld = "0.22";
            vNew = "0.23";
        }

        protected override void ExecuteQueries(DbContext dbContext)
        {
            //(1.)add new key/values...
            //...InternetCacheDirectory (path)
            InsertNewMainConfiguration(dbContext, "InternetCacheDirectory", @"C:\Windows\SysWOW64\config\systemprofile\AppData\Local\Microsoft\Windows\INetCache\IE", false);
        }
    }
}
