/*
 * Reads the DescriptionAttribute text of an enum value; a value with no single named member, or
 * without that attribute, makes an array index throw.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using DTO;


namespace DAL
{
    public static partial class Common
    {
        public static string GetEnumDescription(Enum ie)
        {
            var enumtype = ie.GetType();

            var fi = enumtype.GetMember(ie.ToString());

            var attributes = fi[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

            return ((DescriptionAttribute)attributes[0]).Description;
        }
    }
}
