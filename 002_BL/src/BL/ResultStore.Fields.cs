using System.Data.Common;
using Cylerio.CommonLibrary.Database;

namespace BL
{
    /// <summary>
    /// The state of a ResultStore: the target table and its id column, the insert query and the
    /// connection.
    /// </summary>
    public partial class ResultStore : CalvoMex.ApiStream.IResultStore
    {
        private string _idElement;
        private string _idField;
        private string _idDatatype;
        private string _insertQuery;
        private string _tableName;
        private DatabaseFactory _dbf;
        private DbConnection _dbConnection;
        private DatabaseType _npDatabaseType;
    }
}
