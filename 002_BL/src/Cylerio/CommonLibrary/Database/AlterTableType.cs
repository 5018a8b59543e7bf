using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.Database
{
	/// <summary>
	/// The kinds of column change an ALTER TABLE statement can make.
	/// </summary>
	[ComVisible(false)]
	public enum AlterTableType
	{
		Add,
		Drop,
		Alter,
		Modify,
		Change
	}
}
