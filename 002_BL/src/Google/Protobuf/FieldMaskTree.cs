using System.Collections.Generic;

namespace Google.Protobuf
{
    /// <summary>
    /// Class for constrcting the field mask trie
    /// by adding fields one by one and converting them into canonical form.
    /// </summary>
    internal sealed partial class FieldMaskTree
    {
        internal sealed class Node
        {
            public Node()
            {
                // A new node starts as a leaf with an empty, never-null child map.
                Children = new Dictionary<string, Node>();
            }
        }
    }
}
