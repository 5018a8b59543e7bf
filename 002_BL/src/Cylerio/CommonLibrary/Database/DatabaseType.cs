using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.Database
{
	/// <summary>
	/// The database engines. The QueryBuilder switches on Access, Access2007, MsSql and MySql; the
	/// other spellings are aliases of these, except the OleDb provider names and Unknown.
	/// </summary>
	[ComVisible(false)]
	public enum DatabaseType
	{
		Access = 0,
		Access2007 = 1,
		MsSql = 2,
		MySql = 3,
		Jet4xOleDb = 4,
		Ace12OleDb = 5,
		Unknown = 6,
		Access2003 = Access,
		MSSQL = MsSql,
		Sql = MsSql,
		SqlServer = MsSql,
		MySQL = MySql
	}
}
