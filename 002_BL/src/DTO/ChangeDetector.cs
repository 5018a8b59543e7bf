/*
 * Keeps one HasChanges flag for a DtoBase and raises OnHasChangesChanged, with that DtoBase as
 * sender, only when the flag actually flips, so repeated SetChanged calls fire once.
 */
using System;
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public partial class ChangeDetector
    {
        private readonly DtoBase _dtoBase; 

        public ChangeDetector(DtoBase dtoBase)
        {
            _dtoBase = dtoBase;
        }

        public bool HasChanges { get; private set; }

        internal void SetChanged()
        {
            if (HasChanges == false)
            {
                HasChanges = true;
                OnHasChangesChanged?.Invoke(_dtoBase, new EventArgs());
            }
        }

        /// <summary>
        /// Clearing a detector that is already clean raises nothing.
        /// </summary>
        internal void AcceptChanges()
        {
            if (HasChanges) {
                HasChanges = false;
                OnHasChangesChanged?.Invoke(_dtoBase, new EventArgs());
            }
        }

        public event HasChangesChanged OnHasChangesChanged;
    }
}
