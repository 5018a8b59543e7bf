using System.Runtime.InteropServices;

namespace MySql.Data.MySqlClient
{
	/// <summary>
	/// Summary description for MySqlBulkLoaderConflictOption.
	/// </summary>
	[ComVisible(false)]
	public enum MySqlBulkLoaderConflictOption
	{
		/// <summary>
		/// None is the first member, so it is the enum's default value.
		/// </summary>
		None,
		Replace,
		Ignore
	}
}
