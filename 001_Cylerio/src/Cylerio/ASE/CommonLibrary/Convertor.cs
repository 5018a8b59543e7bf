using System;
using System.Collections.Generic;
using System.Globalization;

namespace Cylerio.ASE.CommonLibrary
{
    /// <summary>
    /// Converts the plain values an outside (PHP/COM) caller hands to the external interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Convertor
    {
        /// <summary>
        /// PHP hands its UTF-8 strings over byte by byte, each byte as one character; this
        /// decodes such a string back to .NET text. A string holding any character above 255 is
        /// already .NET text and is returned as it is, as is null.
        /// </summary>
        public static string TrimPhpDotNetUtf8(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            byte[] bytes = new byte[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] > 255)
                    return value;
                bytes[i] = (byte)value[i];
            }
            try
            {
                return new System.Text.UTF8Encoding(false, true).GetString(bytes);
            }
            catch (ArgumentException)
            {
                return value;
            }
        }

        /// <summary>
        /// Null, DBNull and an empty string give null; numbers and numeric strings (with a point
        /// or a comma as decimal separator) give their value.
        /// </summary>
        public static double? GetNullableDouble(object value)
        {
            if (value == null || value == DBNull.Value)
                return null;
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0)
                    return null;
                return double.Parse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts each entry of the array to an int; a null array gives an empty list.
        /// </summary>
        public static List<int> CastObjectArrayToIntList(object[] values)
        {
            List<int> list = new List<int>();
            if (values == null)
                return list;
            foreach (object value in values)
                list.Add(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            return list;
        }
    }
}
