/*
 * Callback shape for info-message events: a sender plus MySqlInfoMessageEventArgs.
 */
using System.Runtime.InteropServices;

namespace MySql.Data.MySqlClient
{
	[ComVisible(false)]
	public delegate void MySqlInfoMessageEventHandler(object sender, MySqlInfoMessageEventArgs args);
}
