using System.Runtime.InteropServices;

namespace DTO
{
    /// <summary>
    /// A plain name and value triple with no change tracking or length limits.
    /// </summary>
    [ComVisible(false)]
    public class PropertyDefault
    {
        public string FilterDefName { get; set; }
        public string PropertyDefName { get; set; }
        public string DefaultValue { get; set; }
    }
}
