/*
 * Extension methods for reverse lookup in a dictionary: they find the keys whose value equals a
 * given value, either all of them or only the first.
 */
namespace Cylerio.ASE.DAL.TableAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public static class DictionaryExtension
    {
        public static IList<TKey> GetKeysByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            // Scans every pair in enumeration order and compares with Equals; e.g. {1:"a", 2:"b",
            // 3:"a"} with "a" gives [1, 3], and a missing value gives an empty list.
            return dictionary.Where(pair => pair.Value.Equals(value)).Select(pair => pair.Key).ToList();
        }

        public static TKey GetFirstKeyByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value)
        {
            IList<TKey> lstKeys =  GetKeysByValue(dictionary, value);
            if (lstKeys == null || lstKeys.Count <= 0)
            {
                throw new Exception("the value is not found in the dictionary");
            }

            return lstKeys.First();
        }
    }
}
