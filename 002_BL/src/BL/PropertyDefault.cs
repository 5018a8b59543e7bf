/*
 * Reset deletes every stored property default through the data layer.
 */
namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class PropertyDefault
    {
        public static void Reset()
        {
            DAL.PropertyDefault.DeleteAll();
        }
    }
}
