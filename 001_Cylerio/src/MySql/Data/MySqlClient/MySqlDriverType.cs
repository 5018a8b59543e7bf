using System.Runtime.InteropServices;

namespace MySql.Data.MySqlClient
{
	/// <summary>
	/// Used to instruct the Client Library which driver to use.
	/// </summary>
	[ComVisible(false)]
	public enum MySqlDriverType
	{
		/// <summary>
		/// Native driver implemented in managed code.
		/// </summary>
		Native,
		/// <summary>
		/// Unmanaged MySQL Client Library driver.
		/// </summary>
		Client,
		/// <summary>
		/// Embedded Client Library driver.  Not supported.
		/// </summary>
		Embedded
	}
}
