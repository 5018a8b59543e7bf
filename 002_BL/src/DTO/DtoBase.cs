/*
 * Abstract base for data objects that raises PropertyChanged for subclasses and passes change
 * tracking to a ChangeDetector built around the instance unless one is supplied. The detector and
 * AllowSetChanged are excluded from XML serialization.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace DTO
{
    [ComVisible(false)]
    public abstract class DtoBase : INotifyPropertyChanged
    {
        private ChangeDetector _dataChangedDetector;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter accepts null, after which SetChanged and AcceptChanges do nothing and
        /// HasChanges returns false.
        /// </summary>
        [XmlIgnore]
        public ChangeDetector DataChangedDetector
        {
            get { return _dataChangedDetector; }
            set { _dataChangedDetector = value; }
        }

        [XmlIgnore]
        public bool AllowSetChanged { get; set; }

        public void SetChanged()
        {
            if (_dataChangedDetector != null)
            {
                DataChangedDetector.SetChanged();
            }
        }

        public bool HasChanges()
        {
            return DataChangedDetector != null && DataChangedDetector.HasChanges;
        }


        public void AcceptChanges()
        {
            if (DataChangedDetector != null)
            {
                DataChangedDetector.AcceptChanges();
            }
        }

        protected DtoBase()
        {
            AllowSetChanged = true;
            _dataChangedDetector = new ChangeDetector(this);
        }
        protected DtoBase(ChangeDetector dataChangedDetector)
        {
            AllowSetChanged = true;
            // A null argument falls back to a new detector, so neither constructor leaves the
            // detector null.
            _dataChangedDetector = dataChangedDetector != null ? dataChangedDetector : new ChangeDetector(this);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
