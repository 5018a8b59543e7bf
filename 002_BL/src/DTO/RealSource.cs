using System.Runtime.InteropServices;

namespace DTO
{
    /// <summary>
    /// A plain value holder with public fields and no change tracking or length limits.
    /// </summary>
    [ComVisible(false)]
    public class RealSource
    {
        public string SourcePath;
        public string TargetPath;
        public int SourceNumber = 0; // If Source is a directory: which file within that Source directory - based on 1
        public int LocalItemNumber = 0; // Number within the source. Only counts the items for this source
        public int GlobalItemNumber = 0; // Number within the source. Counts the items for all sources
        public string EsiNaming;
        public string ContainerPath { get; set; }
        public string Data { get; set; }
    }
}
