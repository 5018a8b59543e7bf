using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Adapter of the SocialMediaAccounts table. DatabaseManager creates, drops and dumps the table
    /// through the base class; nothing reads or writes its rows yet.
    /// </summary>
    [ComVisible(false)]
    public class SocialMediaAccountsTableAdapter : DataTableAdapter<DataSetEAS.SocialMediaAccountsDataTable>
    {
        public SocialMediaAccountsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            KeepConnectionOpen = true;
        }
    }
}
