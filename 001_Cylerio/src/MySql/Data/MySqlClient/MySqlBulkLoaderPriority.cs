using System.Runtime.InteropServices;

namespace MySql.Data.MySqlClient
{
	/// <summary>
	/// Summary description for MySqlBulkLoaderPriority.
	/// </summary>
	[ComVisible(false)]
	public enum MySqlBulkLoaderPriority
	{
		/// <summary>
		/// None is the first member and therefore the default value.
		/// </summary>
		None, 
		Low, 
		Concurrent
	}
}
