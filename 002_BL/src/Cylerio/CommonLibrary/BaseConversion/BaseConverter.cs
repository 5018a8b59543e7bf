using System;
using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.BaseConversion
{
	[ComVisible(false)]
	public static class BaseConverter
	{
		private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		/// <summary>
		/// Rewrites a number from one base (2 to 36; digits 0-9, then letters) into another.
		/// </summary>
		public static string Base2Base(string value, int fromBase, int toBase)
		{
			ulong number = 0;
			foreach (char c in value.Trim().ToUpperInvariant())
			{
				int digit = Digits.IndexOf(c);
				// Input is trimmed and upper-cased first. A character outside fromBase throws
				// FormatException, e.g. "ff" from 16 to 2 gives "11111111".
				if (digit < 0 || digit >= fromBase)
					throw new FormatException(string.Format("'{0}' is no digit of base {1}", c, fromBase));
				// checked: a value above ulong.MaxValue throws OverflowException instead of
				// wrapping.
				number = checked(number * (ulong)fromBase + (ulong)digit);
			}
			string result = "";
			// do-while makes empty or zero input give "0".
			do
			{
				result = Digits[(int)(number % (ulong)toBase)] + result;
				number /= (ulong)toBase;
			} while (number > 0);
			return result;
		}
	}
}
