/*
 * Marks a property with a length limit, which GetMaxLength reads back by property name.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DTO
{
    [AttributeUsage(AttributeTargets.Property)]
    [ComVisible(false)]
    public class MaxLengthAttribute : Attribute
    {
        private readonly int _length;

        public MaxLengthAttribute(int length)
        {
            _length = length;
        }

        public int Length
        {
            get { return _length; }
        }

        /// <summary>
        /// Returns the first MaxLengthAttribute declared on the named public property; for example,
        /// GetMaxLength(typeof(TwitterAccount), "AccountName") gives 50. A missing property or
        /// attribute throws instead of returning a default.
        /// </summary>
        static public int GetMaxLength(Type info, string property)
        {
            var maxLengthString = (((info.GetProperty(property)).GetCustomAttributes(typeof(MaxLengthAttribute), false))[0]) as MaxLengthAttribute;
            return maxLengthString.Length;
        }
    }
}
