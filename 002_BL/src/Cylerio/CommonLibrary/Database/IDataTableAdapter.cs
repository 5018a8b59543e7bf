using System.Data.Common;
using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.Database
{
	/// <summary>
	/// What a database manager needs of every table adapter: its connection settings, creating
	/// and dropping its table, and dumping it.
	/// </summary>
	[ComVisible(false)]
	public interface IDataTableAdapter
	{
		int MaxNumberOfTries { get; set; }
		string ConnectionString { get; set; }
		bool CreateTable(DbConnection dbConnection);
		bool DeleteTable(DbConnection dbConnection);
		void PrintToXml(string fileName);
	}
}
