using Cylerio.CommonLibrary.Database;

namespace DAL
{
    /// <summary>
    /// The provider state of a DbContext: the factory that makes its connection, commands and
    /// parameters, and the engine it talks to.
    /// </summary>
    public partial class DbContext
    {
        private DatabaseFactory _dbf;

        public DatabaseType CurrentDatabaseType { get; private set; }
    }
}
