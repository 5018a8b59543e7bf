/*
 * Holds an integer Id, set through the constructor or property, or copied from another IId_Object
 * by Sync.
 */
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.DataObjects;

namespace Cylerio.ASE.DataModel.DataObject
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class IdObject : NotifyPropertyChangedObject, IId_Object
    {
        public int Id { get; set; }

        public IdObject()
        {
        }

        public IdObject(int id)
        {
            Id = id;
        }

        /// <summary>
        /// Copies only Id; overrides can copy more. A null argument throws NullReferenceException
        /// when reading its Id.
        /// </summary>
        public virtual void Sync(IId_Object idObject)
        {
            Id = idObject.Id;
        }
    }
}
