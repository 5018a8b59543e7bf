using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Cylerio.CommonLibrary.Crypto;

namespace Cylerio.CommonLibrary.Extensions
{
    [ComVisible(false)]
    public static class Extensions
    {
        /// <summary>
        /// cut off the string by the max length specified and return the trimmed string
        /// </summary>
        public static string CutOff(this string originalString, int cutOffLength)
        {
            if (cutOffLength < 0)
            {
                throw new ArgumentOutOfRangeException("cutOffLength", cutOffLength, "this is not a valid string length");
            }
            // Null is returned unchanged. A length of 0 gives an empty string.
            return originalString != null && originalString.Length > cutOffLength ? originalString.Remove(cutOffLength) : originalString;
        }

        /// <summary>
        /// check if string exceeds max length, if yes, throw a ConstraintException
        /// </summary>
        public static string WithMaxLength(this string stringToCheck, int maxLength)
        {
            // Null passes the check and is returned unchanged.
            if (stringToCheck != null && stringToCheck.Length > maxLength)
            {
                throw new ConstraintException("string exceeds maximum length");
            }
            return stringToCheck;
        }

        /// <summary>
        /// check for null or empty string
        /// </summary>
        public static bool IsNullOrBlanc(this string stringToCheck)
        {
            return String.IsNullOrWhiteSpace(stringToCheck);
        }

        /// <summary>
        /// Encrypt a string using rijndael
        /// </summary>
        /// <param name="stringToEncrypt">the string to encrypt</param>
        /// <param name="secret">the secret (password) to encrypt the string</param>
        /// <returns>the encrypted string</returns>
        public static string Encrypted(this string stringToEncrypt, string secret = "REPLACE_WITH_SECRET")
        {
            return Crypto.Crypto.EncryptStringAes(stringToEncrypt, secret);
        }

        /// <summary>
        /// Decrypt a string using rijndael
        /// </summary>
        /// <param name="stringToDecrypt">the string to decrypt</param>
        /// <param name="secret">the secret password to decrypt the string</param>
        /// <returns>the decrypted string</returns>
        public static string Decrypted(this string stringToDecrypt, string secret = "REPLACE_WITH_SECRET")
        {
            return Crypto.Crypto.DecryptStringAes(stringToDecrypt, secret);
        }

        /// <summary>
        /// replaces case insensitive any specified string with the same string or another value in the result string
        /// </summary>
        /// <param name="stringToChange">the string to change</param>
        /// <param name="oldValue">the string value to change</param>
        /// <param name="newValue">the replacing string</param>
        /// <returns>the changed string with the new replaced string</returns>
        public static string ReplaceCi(this string stringToChange, string oldValue, string newValue)
        {
            // oldValue is escaped so that regex metacharacters match literally. "$" is doubled so
            // that a replacement such as "$1" is inserted as text rather than as a group
            // reference. An empty oldValue matches at every position, inserting newValue between
            // all characters.
            return Regex.Replace(stringToChange, Regex.Escape(oldValue), newValue.Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// check if the string contains any other case insensitive string
        /// </summary>
        /// <param name="stringToSearchIn">the string where we search in</param>
        /// <param name="stringToSearchFor">the string we want to search</param>
        /// <returns>true if contains string stringToSearchFor</returns>
        public static bool ContainsCi(this string stringToSearchIn, string stringToSearchFor)
        {
            // Every case-insensitive match is rewritten to the exact casing of stringToSearchFor,
            // so an ordinal Contains then finds it. "Hello World" with "WORLD" becomes "Hello
            // WORLD", giving true. An empty search string gives true.
            return stringToSearchIn.ReplaceCi(stringToSearchFor, stringToSearchFor).Contains(stringToSearchFor);
        }

        /// <summary>
        /// a number other than 0 is true
        /// </summary>
        public static bool ToBoolean(this int value)
        {
            return value != 0;
        }
    }
}
