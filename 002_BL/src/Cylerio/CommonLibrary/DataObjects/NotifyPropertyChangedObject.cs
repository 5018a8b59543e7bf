using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.DataObjects
{
	/// <summary>
	/// Base for data objects that report property changes.
	/// </summary>
	[ComVisible(false)]
	public abstract class NotifyPropertyChangedObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
