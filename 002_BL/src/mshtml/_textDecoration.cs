/*
 * Numeric codes for text decoration styles, from none up to blink. textDecoration_Max holds the
 * largest signed 32-bit value.
 */
using System.Runtime.InteropServices.ComTypes;

namespace mshtml
{
    public enum _textDecoration
    {
        textDecorationNone = 0,
        textDecorationUnderline = 1,
        textDecorationOverline = 2,
        textDecorationLineThrough = 3,
        textDecorationBlink = 4,
        textDecoration_Max = 0x7fffffff
    }
}
