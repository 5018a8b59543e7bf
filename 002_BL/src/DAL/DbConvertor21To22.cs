/*
 * Upgrades the database from 0.21 to 0.22 by inserting ConsumptionKey, whose value passes through
 * Encrypted with MainConfiguration.ValueSecret, and ConsumptionEnabled set to "Y".
 */
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;

namespace DAL
{
    class DbConvertor21To22 : DbConvertorBase
    {
        public DbConvertor21To22()
        {
            vOld = "0.21";
            vNew = "0.22";
        }

        protected override void ExecuteQueries(DbContext dbContext)
        {
            //(1.)add new key/values...
            //...ConsumptionEnabled (Yes/No)
            InsertNewMainConfiguration(dbContext, "ConsumptionKey", "http://validation.example/license".Encrypted(MainConfiguration.ValueSecret), true);
            InsertNewMainConfiguration(dbContext, "ConsumptionEnabled", "Y", false);
        }
    }
}
