namespace Cylerio.ASE.DataModel.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IId_Object
    {
        /// <summary>
        /// The id is settable, so implementers must allow it to change after construction.
        /// </summary>
        int Id { get; set; }
    }
}
