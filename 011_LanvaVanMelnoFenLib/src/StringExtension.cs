/*
 * String helpers for joining sequences, truncating, parsing enums, splitting on a predicate,
 * trimming and removing line breaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LanvaVan.MelnoFen.Lib
{
    public static class StringExtension
    {
        /// <summary>
        /// An empty sequence returns an empty string, since Aggregate without a seed cannot handle
        /// zero elements.
        /// </summary>
        public static string Concat(this IEnumerable<string> strings)
        {
            if (!strings.Any())
            {
                return String.Empty;
            }
            else
            {
                return strings.Aggregate(String.Concat);
            }
        }

        /// <summary>
        /// Example: ["a","b","c"] with ", " gives "a, b, c". The separator goes after every element
        /// except the last.
        /// </summary>
        public static string Concat(this IEnumerable<string> strings, string separator)
        {
            string[] stringArray = strings.ToArray();

            if (stringArray.None())
            {
                return String.Empty;
            }

            StringBuilder resultBuilder = new StringBuilder();

            for (int i = 0; i < stringArray.Length - 1; i++)
            {
                resultBuilder.Append(stringArray[i] + separator);
            }
            resultBuilder.Append(stringArray.Last());

            return resultBuilder.ToString();
        }

        /// <summary>
        /// Example: ["a","b","c"] with ", " and " and " gives "a, b and c". When the sequence does
        /// not have multiple elements, plain Concat with the separator is used. The input is
        /// enumerated more than once.
        /// </summary>
        public static string Concat(this IEnumerable<string> strings, string separator, string lastSeparator)
        {
            if (!strings.AreMultiple())
            {
                return strings.Concat(separator);
            }
            else
            {
                return strings.Reverse().Skip(1).Reverse().Concat(separator) + lastSeparator + strings.Last();
            }
        }

        public static bool IsNullOrWhiteSpace(this String s)
        {
            return String.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// A null string passes through unchanged. Example: "abcdef" with 3 gives "abc".
        /// </summary>
        public static string LeftMax(this string s, int maxLength)
        {
            Condition.ArgumentIsInRangeIf(maxLength, maxLength >= 0, nameof(maxLength));

            if ((s == null) || (s.Length <= maxLength))
            {
                return s;
            }
            else
            {
                return s.Substring(0, maxLength);
            }
        }

        /// <summary>
        /// The ellipsis counts toward maxLength. Example: "abcdef" with 5 and "..." gives "ab...".
        /// </summary>
        public static string LeftMax(this string s, int maxLength, string ellipsis)
        {
            Condition.ArgumentIsInRangeIf(maxLength, maxLength >= ellipsis.Length, nameof(maxLength));

            if ((s == null) || (s.Length <= maxLength))
            {
                return s;
            }
            else
            {
                return s.Substring(0, maxLength - ellipsis.Length) + ellipsis;
            }
        }

        public static T Parse<T>(this string s)
        {
            // Enum names are parsed case-insensitively. A null or empty string yields default(T).
            return (String.IsNullOrEmpty(s)) ? default(T) : (T)Enum.Parse(typeof(T), s, true);
        }

        /// <summary>
        /// Runs of separators produce no empty entries. Example: "a,,b," split on ',' gives
        /// ["a","b"]. After a trailing separator run the remaining sequence is empty, which ends
        /// the loop.
        /// </summary>
        public static string[] Split(this string s, Func<char, bool> isSeparator)
        {
            List<string> list = new List<string>();

            Func<char, bool> isNoSeparator = (c => !isSeparator(c));

            IEnumerable<char> charsEnumerable = s.AsEnumerable();
            while (charsEnumerable.Any())
            {
                charsEnumerable = charsEnumerable.SkipWhile(isSeparator);
                string nextTerm = new string(charsEnumerable.TakeWhile(isNoSeparator).ToArray());
                if (nextTerm.Any())
                {
                    list.Add(nextTerm);
                    charsEnumerable = charsEnumerable.Skip(nextTerm.Length);
                }
            }
            return list.ToArray();
        }

        public static IEnumerable<string> Trimmed(this IEnumerable<string> untrimmed)
        {
            return untrimmed.Select(s => s.Trim());
        }

        public static string RemoveLineFeeds(this string s)
        {
            // Matches a CRLF pair, a lone CR or a lone LF, each as a single break.
            string pattern = @"\r\n?|\n";

            string result = Regex.Replace(s, pattern, String.Empty);

            return result;
        }

        /// <summary>
        /// Example: "a\r\nb" gives "a b" with the default replacement.
        /// </summary>
        public static string ReplaceLineFeeds(this string s, string replacement = " ")
        {
            string pattern = @"\r\n?|\n";

            string result = Regex.Replace(s, pattern, replacement);

            return result;
        }
    }
}
