/*
 * Static string helpers for the rest of the application. They shorten personal names and labels,
 * pick the first non-empty string or list, parse comma-separated integers, pull text out of HTML
 * fragments, format byte counts, test for an e-mail address, truncate text and strip characters
 * not allowed in file names. The methods keep no state apart from two precompiled regular
 * expressions. GetShortString builds on TruncateText2, and GetFirstOrSecondNotEmpty builds on
 * GetFirstNotEmpty. Most methods return an empty string, null or the input itself for null or
 * blank input rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelnoDex
{
    public static class StringUtils
    {
		/// <summary>
		/// Captures each run of text between a '&gt;' and the next '&lt;', that is, text enclosed
		/// by tags; text before the first tag or after the last one is never captured.
		/// </summary>
		private static readonly Regex HtmlStripeRegex =
				new Regex(">([^<>]+)<", RegexOptions.Compiled);

		/// <summary>
		/// Matches a local part, '@', then one or more dot-terminated domain labels and a final
		/// label, so at least one dot must follow '@'; the pattern has no anchors.
		/// </summary>
		private static readonly Regex EmailRegex =
				new Regex(@"(?<EmailAddress>[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[A-Za-z0-9!#$" +
				@"%&'*+/=?^_`{|}~-]+)*@(?:[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z" +
				@"0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?)", RegexOptions.Compiled);

        /// <summary>
        /// Keeps the first word and abbreviates the rest. For example, "Aaaa Bbbbbb (Cc)" has
        /// remainder "Bbbbbb (Cc)", which is longer than three characters and becomes "B.". The
        /// parenthesised match "(Cc)" is four characters, which is not more than five, so it stays.
        /// The result is "Aaaa B. (Cc)".
        /// </summary>
        public static string GetSmallNameFromFullName(string fullName, int shortLength = 1)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                return string.Empty;
            }
            string[] parts = fullName.Split(new[] { ' ' }, 2);
            // A single word, or a trailing space with nothing after it, comes back unchanged.
            if (parts.Length != 2 || parts[1].Length == 0)
            {
                return fullName;
            }
            // With no parentheses Match.Value is empty, the helper passes it through, and Trim
            // drops the trailing spaces left by the concatenation.
            Match match = Regex.Match(fullName, @"[(][^)]+[)]");

            return (parts[0] + " " + GetShortNameIfMoreThan(parts[1], shortLength) + " " + GetShortNameIfMoreThan(match.Value, shortLength, 5)).Trim();
        }

        /// <summary>
        /// Cuts to shortLength characters plus a dot only when the name exceeds maxLength, so "Bob"
        /// stays and "Robert" with shortLength 1 becomes "R.".
        /// </summary>
        private static string GetShortNameIfMoreThan(string name, int shortLength, int maxLength = 3)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return name;
            }
            if (name.Length > maxLength)
            {
                return name.Substring(0, shortLength) + ".";
            }
            return name;
        }

        /// <summary>
        /// Lowercases the text and shortens at most two parts, split at the first space, to three
        /// characters each. For example, "Hello World" becomes "he. wo.", "Abcd" becomes "ab.", and
        /// text under four characters is only lowercased.
        /// </summary>
        public static string GetShortString(string longText)
        {
            if (string.IsNullOrEmpty(longText))
            {
                return string.Empty;
            }
            longText = longText.ToLower();
            if (longText.Length < 4)
            {
                return longText;
            }
            string[] parts = longText.Split(new[] { ' ' }, 2);
            if (parts.Length != 2 || parts[1].Length == 0)
            {
                return TruncateText2(longText, 3);
            }
            return TruncateText2(parts[0], 3) + " " + TruncateText2(parts[1], 3);
        }

        /// <summary>
        /// Возвращает первую непустую строку.
        /// </summary>
        /// <param name="first">Строка которая будет возвращена если она не нулевая и не пустая.</param>
        /// <param name="values">Массив строк.</param>
        /// <returns>Первая непустая строка из списка.</returns>
        public static string GetFirstNotEmpty(string first, params string[] values)
        {
            if (!string.IsNullOrEmpty(first))
            {
                return first;
            }
            foreach (string s in values)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    return s;
                }
            }
            // When every candidate is empty, the original first value (null or "") is returned,
            // not a fresh empty string.
            return first;
        }

        /// <summary>
        /// A list counts only when it is non-null with at least one item; if none qualifies, the
        /// first argument comes back unchanged.
        /// </summary>
        public static List<T> GetFirstListNotEmpty<T>(this List<T> first, params List<T>[] values)
        {
            if (first != null && first.Count > 0)
            {
                return first;
            }
            foreach (List<T> list in values)
            {
                if (list != null && list.Count > 0)
                {
                    return list;
                }
            }
            return first;
        }

        /// <summary>
        /// Lazy iterator: a token int.Parse rejects throws FormatException only when enumeration
        /// reaches it. Empty tokens from "1,,2" or a trailing comma are skipped, yielding 1 and 2.
        /// </summary>
        public static IEnumerable<int> SplitIntArray(string array)
        {
            if (string.IsNullOrEmpty(array))
            {
                yield break;
            }
            string[] ints = array.Split(',');
            foreach (string val in ints)
            {
                if (!string.IsNullOrEmpty(val))
                {
                    yield return int.Parse(val);
                }
            }
        }

        /// <summary>
        /// Берет текст из первой группы регулярного выражения, убирает теги html и возвращает текст.
        /// </summary>
        /// <param name="regex">Регулярное выражение. В первой группе должен быть сам текст и в первоначальном виде.</param>
        /// <param name="html">Текст из которого этот текст и будет получен.</param>
        /// <returns>Возвращает текст или null.</returns>
        public static string GetNoHtmlText(Regex regex, string html)
        {
            Match match = regex.Match(html);
            if (!match.Success)
            {
                return null;
            }
            // Only the first tag-enclosed segment of the group is kept, so "<b>Hi</b> there<br>"
            // gives "Hi"; a group with no such segment is returned whole.
            Match htmlMatch = HtmlStripeRegex.Match(match.Groups[1].Value);
            if (!htmlMatch.Success)
            {
                return match.Groups[1].Value;
            }
            return htmlMatch.Groups[1].Value;
        }

        public static string GetInnerHtmlText(this string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return null;
            }
            // Joins every tag-enclosed segment in order. For example, "a<b>x</b><i>y</i>z" gives
            // "xy", because "a" and "z" are not between a '>' and a '<'.
            return HtmlStripeRegex.Matches(html).Cast<Match>().Aggregate(string.Empty, (s, c) => s + c.Groups[1].Value).Trim();
        }

        public static string RemoveHtmlTagsText(this string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return null;
            }
            // Keeps text outside tags and deletes only the tags themselves, so "a<b>x</b>z"
            // becomes "axz".
            return Regex.Replace(html, "<[^>]+>", string.Empty);
        }

        /// <summary>
        /// Returns the human-readable file size for an arbitrary, 64-bit file size 
        /// The default format is "0.### XB", e.g. "4.2 KB" or "1.434 GB"
        /// </summary>
        /// <param name="length">Bytes.</param>
        /// <returns>Технически читаемый размер.</returns>
        public static string GetBytesReadable(long length)
        {
            // Get absolute value
            long absolute = (length < 0 ? -length : length);
            // Determine the suffix and readable value
            string suffix;
            double readable;
            // The thresholds are 2^60, 2^50, 2^40, 2^30, 2^20 and 2^10, compared against the
            // absolute value. The shift stops one unit short, and the final division by 1024
            // supplies the fraction. For example, 3,145,728 bytes takes the MB branch: >> 10 gives
            // 3072, and / 1024 gives 3, so the result is "3 MB".
            if (absolute >= 0x1000000000000000) // Exabyte
            {
                suffix = "EB";
                readable = length >> 50;
            }
            else if (absolute >= 0x4000000000000) // Petabyte
            {
                suffix = "PB";
                readable = length >> 40;
            }
            else if (absolute >= 0x10000000000) // Terabyte
            {
                suffix = "TB";
                readable = length >> 30;
            }
            else if (absolute >= 0x40000000) // Gigabyte
            {
                suffix = "GB";
                readable = length >> 20;
            }
            else if (absolute >= 0x100000) // Megabyte
            {
                suffix = "MB";
                readable = length >> 10;
            }
            else if (absolute >= 0x400) // Kilobyte
            {
                suffix = "KB";
                // Kilobytes need no shift: 1536 / 1024 gives "1.5 KB".
                readable = length;
            }
            else
            {
                return length.ToString("0 B"); // Byte
            }
            readable /= 1024;

            // Up to three decimals with trailing zeros dropped; the decimal separator follows the
            // current culture.
            return readable.ToString("0.### ") + suffix;
        }

        public static bool IsEmail(this string email)
        {
            return !string.IsNullOrWhiteSpace(email) && EmailRegex.IsMatch(email);

        }

        /// <summary>
        /// Возвращает одно из значений
        /// </summary>
        /// <param name="priorSecond">True - вернет value2, False - value1</param>
        /// <param name="value1">Первое значение.</param>
        /// <param name="value2">Второе значение.</param>
        /// <returns>value2, если выполняется условие priorSecond, либо value1, в противном случае.</returns>
        public static string GetFirstOrSecondNotEmpty(bool priorSecond, string value1, string value2)
        {
            return priorSecond ? StringUtils.GetFirstNotEmpty(value2, value1) : StringUtils.GetFirstNotEmpty(value1, value2);
        }

        public static string TruncateText(this string text, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            if (text.Length < maxLength)
            {
                return text;
            }
            // Text exactly maxLength long is also cut, and the result is one character longer than
            // maxLength, e.g. ("abcdef", 5) gives "abcd..".
            return text.Substring(0, maxLength - 1) + "..";
        }

        public static string TruncateText2(string text, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            if (text.Length <= maxLength)
            {
                return text;
            }
            // The result never exceeds maxLength: ("abcdef", 3) gives "ab.".
            return text.Substring(0, maxLength - 1) + ".";
        }

        public static string CleanFileName(string fileName)
        {
            // Splitting on every character from GetInvalidFileNameChars and joining the pieces
            // deletes those characters, e.g. "a:b?.txt" becomes "ab.txt" on Windows.
            return string.Join(string.Empty, fileName.Split(System.IO.Path.GetInvalidFileNameChars()));
        }
    }
}
