using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Adapter of the SocialMediaApps table. DatabaseManager creates, drops and dumps the table
    /// through the base class; nothing reads or writes its rows yet.
    /// </summary>
    [ComVisible(false)]
    public class SocialMediaAppsTableAdapter : DataTableAdapter<DataSetEAS.SocialMediaAppsDataTable>
    {
        public SocialMediaAppsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            KeepConnectionOpen = true;
        }
    }
}
