using System.Runtime.InteropServices;

namespace MySql.Data.MySqlClient
{
	/// <summary>
	/// Summary description for MySqlErrorCode.
	/// </summary>
	[ComVisible(false)]
	public enum MySqlErrorCode 
	{
		/// <summary>
		/// Secondary key is not found.
		/// </summary>
		KeyNotFound		= 1032,
		/// <summary>
		/// There was a duplicate key error
		/// </summary>
		DuplicateKey	= 1022,
		/// <summary>
		/// Cannot connect to specified host.
		/// </summary>
		UnableToConnectToHost = 1042, 
		/// <summary>
		/// Access denied.
		/// </summary>
		AccessDenied = 1045,
		/// <summary>
		/// Duplicate key name.
		/// </summary>
		DuplicateKeyName = 1061,
		/// <summary>
		/// Duplicate entry for key.
		/// </summary>
		DuplicateKeyEntry = 1062,
		/// <summary>
		/// Host is not privileged to connect.
		/// </summary>
		HostNotPrivileged = 1130,
		/// <summary>
		/// Anonymous user account not allowed.
		/// </summary>
		AnonymousUser = 1131,
		/// <summary>
		/// Password for account cannot be set.
		/// </summary>
		PasswordNotAllowed = 1132,
		/// <summary>
		/// Password does not match.
		/// </summary>
		PasswordNoMatch = 1133,
		/// <summary>
		/// Execute command denied to user.
		/// </summary>
		TableAccessDenied = 1142,
		/// <summary>
		/// Table not found.
		/// </summary>
		NoSuchTable = 1146,
		/// <summary>
		/// GRANT and REVOKE are not allowed on tables that do not exist.
		/// </summary>
		NonExistingTableGrant = 1147,
		/// <summary>
		/// Got a packet bigger than 'max_allowed_packet'
		/// </summary>
		PacketTooLarge = 1153,
	}
}
