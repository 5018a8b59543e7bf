using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.Database
{
	/// <summary>
	/// The settings a connection is built from; DatabaseType chooses the provider.
	/// </summary>
	[ComVisible(false)]
	public interface IDatabaseConnectionSettings
	{
		DatabaseType DatabaseType { get; set; }
		string ServerName { get; set; }
		string DatabaseName { get; set; }
		string UserName { get; set; }
		string Password { get; set; }
	}
}
