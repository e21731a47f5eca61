/*
 * Converts between text and typed values (numbers, colors, alignments, enums, dates, GUIDs,
 * keyboard types), between colors and brushes, between lists and delimited strings, and from an
 * image file to Base64. Most parsers return a caller-supplied default or an empty value when input
 * does not parse, though UtcStringToLocalDateTime and MobileKeyboardToString can throw.
 * StringToDictionary builds on StringToList with a comma separator, and both keyboard converters
 * share one private name table.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Telranor.Forms
{
    public static class Conversion
    {
        public static int StringToInt(string text, int defaultValue = 0)
        {
            // TryParse fails on null, empty or out-of-range text such as "99999999999", and each
            // of those yields defaultValue.
            return int.TryParse(text, out int result) ? result : defaultValue;
        }

        public static double StringToDouble(string text, double defaultValue = 0)
        {
            return double.TryParse(text, out double result) ? result : defaultValue;
        }

        public static bool StringToBool(string text, bool defaultValue = false)
        {
            return bool.TryParse(text, out bool result) ? result : defaultValue;
        }

        public static string IntToHex(int intValue)
        {
            // "X2" pads to at least two uppercase hex digits, so 10 gives "0A" and 255 gives "FF";
            // larger values get more digits, so 300 gives "12C".
            return intValue.ToString("X2");
        }

        public static int HexToInt(string hexValue)
        {
            try
            {
                // "FF" parses to 255, but a leading "#" or "0x", empty text or any other parse
                // failure returns 0.
                return int.Parse(hexValue, NumberStyles.HexNumber);
            }
            catch
            {
                return 0;
            }
        }

        public static string ColorToHexCode(Color color, string defaultHexCode = "#FF000000")
        {
            try
            {
                // Each channel is a byte, so each part is exactly two digits in ARGB order; opaque
                // red becomes "#FFFF0000".
                return $"#{IntToHex(color.A)}{IntToHex(color.R)}{IntToHex(color.G)}{IntToHex(color.B)}";
            }
            catch (Exception)
            {
                return defaultHexCode;
            }
        }

        public static Color HexCodeToColor(string rgbString, Color defaultValue)
        {
            try
            {
                // ColorConverter accepts forms such as "#AARRGGBB", "#RRGGBB" and named colors;
                // text it cannot parse throws, and that returns defaultValue.
                return (Color) ColorConverter.ConvertFromString(rgbString);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static HorizontalAlignment StringToHorizontalAlignment(string text, HorizontalAlignment defaultValue)
        {
            // Unlike the other enum parsers this one is case-sensitive, so "Center" parses while
            // "center" falls back to defaultValue.
            return Enum.TryParse(text, out HorizontalAlignment result) ? result : defaultValue;
        }

        public static VerticalAlignment StringToVerticalAlignment(string text, VerticalAlignment defaultValue)
        {
            return Enum.TryParse(text, true, out VerticalAlignment result) ? result : defaultValue;
        }

        public static LineStyle.Types StringToLineStyle(string text, LineStyle.Types defaultValue)
        {
            return Enum.TryParse(text, true, out LineStyle.Types result) ? result : defaultValue;
        }

        public static LineSlopes StringToLineSlope(string text, LineSlopes defaultValue)
        {
            return Enum.TryParse(text, true, out LineSlopes result) ? result : defaultValue;
        }

        public static VisibilityModes StringToVisibilityMode(string text, VisibilityModes defaultValue)
        {
            return Enum.TryParse(text, true, out VisibilityModes result) ? result : defaultValue;
        }

        public static string FileToBase64(string path)
        {
            try
            {
                // The type converter registered for Bitmap serializes the loaded image to bytes. A
                // missing file or an unreadable image makes this return an empty string.
                using (var bitmap = new System.Drawing.Bitmap(path))
                {
                    var converter = TypeDescriptor.GetConverter(typeof (System.Drawing.Bitmap));
                    return Convert.ToBase64String((byte[]) converter.ConvertTo(bitmap, typeof (byte[])));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static SolidColorBrush ColorToBrush(Color color)
        {
            return new SolidColorBrush(color);
        }

        public static Color BrushToColor(Brush brush)
        {
            var solidColorBrush = brush as SolidColorBrush;
            // Gradient or image brushes and null all map to Transparent.
            return solidColorBrush?.Color ?? Colors.Transparent;
        }

        public static string ListToString(List<string> list, string separator = "|")
        {
            // The separator goes only between items, so ["a","b","c"] gives "a|b|c", a single item
            // gives itself and an empty list gives "".
            var combinedString = "";
            for (var i = 0; i < list.Count; i++)
            {
                combinedString += list[i];
                if (i < list.Count - 1)
                    combinedString += separator;
            }
            return combinedString;
        }

        public static List<string> StringToList(string combinedString, string separator = "|")
        {
            var list = new List<string>();
            // Empty input gives an empty list, so an empty list round-trips through ListToString;
            // a list holding only "" comes back empty too.
            if (string.IsNullOrEmpty(combinedString))
                return list;
            // Empty entries are kept, so "a||b" yields "a", "", "b" with positions preserved.
            var splits = combinedString.Split(new[] {separator}, StringSplitOptions.None);
            foreach (var s in splits)
            {
                list.Add(s);
            }
            return list;
        }

        public static Dictionary<string, string> StringToDictionary(string text)
        {
            // Items alternate key, value: "w,10,h,20" gives {w: 10, h: 20}. The bound Count - 1
            // drops a trailing key with no value, as in "w,10,h".
            var list = StringToList(text, ",");
            var dict = new Dictionary<string, string>();
            for (var i = 0; i < list.Count - 1; i += 2)
            {
                try
                {
                    // Add throws on a repeated key, so the first pair with a key wins and later
                    // ones are skipped.
                    dict.Add(list[i], list[i + 1]);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return dict;
        }

        public static TextAlignment HorizontalAlignmentToTextAlignment(HorizontalAlignment horizontalAlignment)
        {
            // Stretch maps to Justify here, and the reverse method maps Justify back to Stretch,
            // so the two invert each other for these four members.
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    return TextAlignment.Center;
                case HorizontalAlignment.Left:
                    return TextAlignment.Left;
                case HorizontalAlignment.Right:
                    return TextAlignment.Right;
                case HorizontalAlignment.Stretch:
                    return TextAlignment.Justify;
                default:
                    return TextAlignment.Left;
            }
        }

        public static HorizontalAlignment TextAlignmentToHorizontalAlignment(TextAlignment textAlignment)
        {
            switch (textAlignment)
            {
                case TextAlignment.Center:
                    return HorizontalAlignment.Center;
                case TextAlignment.Left:
                    return HorizontalAlignment.Left;
                case TextAlignment.Right:
                    return HorizontalAlignment.Right;
                case TextAlignment.Justify:
                    return HorizontalAlignment.Stretch;
                default:
                    return HorizontalAlignment.Left;
            }
        }

        public static string GuidToString(Guid guid)
        {
            // "B" format gives the hyphenated digits inside braces, and ToUpper makes the hex
            // letters uppercase.
            return guid.ToString("B").ToUpper();
        }

        public static string LocalDateTimeToUtcString(DateTime dateTime)
        {
            // The result carries no zone marker, so readers must treat it as UTC.
            return dateTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static DateTime UtcStringToLocalDateTime(string dateTimeString)
        {
            // Parsed text without a zone has Kind Unspecified, which ToLocalTime treats as UTC, so
            // output of LocalDateTimeToUtcString comes back as local time; unparseable text
            // throws.
            return DateTime.Parse(dateTimeString).ToLocalTime();
        }

        /// <summary>
        /// A keyboard value with no entry here makes MobileKeyboardToString throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<MobileKeyboard, string> _typeToNameDictionary = new Dictionary<MobileKeyboard, string>
        {
            { MobileKeyboard.Default, "Default" },
            { MobileKeyboard.Alphanumeric, "Alphanumeric" },
            { MobileKeyboard.Numeric, "Numeric" },
            { MobileKeyboard.Handwriting, "Handwriting" }
        };

        public static string MobileKeyboardToString(MobileKeyboard type)
        {
            return _typeToNameDictionary[type];
        }

        public static MobileKeyboard StringToMobileKeyboard(string text, MobileKeyboard defaultValue = MobileKeyboard.Default)
        {
            foreach (var typeNamePair in _typeToNameDictionary)
            {
                // Matching is exact and case-sensitive, so "numeric" matches nothing and returns
                // defaultValue.
                if (typeNamePair.Value == text)
                    return typeNamePair.Key;
            }
            return defaultValue;
        }
    }
}
