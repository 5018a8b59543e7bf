using System.Runtime.InteropServices;

namespace MySql.Data.MySqlClient
{
	/// <summary>
	/// Specifies what protocol should be used to connect to a MySQL server.
	/// </summary>
	[ComVisible(false)]
	public enum MySqlConnectionProtocol
	{
		/// <summary>
		/// Specifies that a socket connection should be used and that DNS
		/// should be consulted to convert host names to IP addresses.
		/// </summary>
		Sockets,
		/// <summary>
		/// Specifies that a named pipe connection should be used.
		/// </summary>
		NamedPipe,
		/// <summary>
		/// Specifies that a Unix Socket connection should be used.
		/// </summary>
		UnixSocket,
		/// <summary>
		/// Specifies that shared memory should be used to connect
		/// to the server.
		/// </summary>
		SharedMemory
	}
}
