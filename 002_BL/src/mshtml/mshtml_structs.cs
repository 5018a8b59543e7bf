/*
 * Point and rectangle structs laid out sequentially with 4-byte packing, so their int fields
 * marshal in declaration order. tagRECT stores the four edges, not a width and height.
 */
namespace mshtml
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
