/*
 * Extension methods for rounding and clamping doubles, and for passing lists and key-value text on
 * to Conversion.
 */
using System;
using System.Collections.Generic;

namespace Telranor.Forms
{
	public static class Extensions
	{
		/// <summary>
		/// Rounds to whole pixels.
		/// </summary>
		public static double Round(this double value)
		{
			// Math.Round rounds halves to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
			return Math.Round(value);
		}

		public static double Clamp(this double value, double min, double max)
		{
			// 15.Clamp(0, 10) gives Max(0, Min(10, 15)) = 10; if min exceeds max, min wins.
			return Math.Max(min, Math.Min(max, value));
		}

		public static string ListToString(this List<string> list, string separator = "|")
		{
			return Conversion.ListToString(list, separator);
		}

		public static Dictionary<string, string> StringToDictionary(this string text)
		{
			return Conversion.StringToDictionary(text);
		}
	}
}
