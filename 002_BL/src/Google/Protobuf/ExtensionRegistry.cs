using System.Collections.Generic;

namespace Google.Protobuf
{
    /// <summary>
    /// A container of <see cref="Extension"/>.
    /// </summary>
    public sealed partial class ExtensionRegistry : ICollection<Extension>, IDeepCloneable<ExtensionRegistry>
    {
    }
}
