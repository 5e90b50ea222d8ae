/*
 * String helpers for regex extraction, wildcard detection and joining. For each match,
 * RegexEnumerate yields the value of every capture group, or the whole match when the pattern has
 * no groups; RegexMatch and RegexMatches use its first result.
 */
using System.Text.RegularExpressions;

namespace SimpleBackup.Util
{
    public static class StringExtensions
    {
        public static IEnumerable<string> RegexEnumerate(this string s, string pattern)
        {
            var matches = Regex.Matches(s, pattern);
            foreach (var match in matches.Cast<Match>())
            {
                // Groups.Count includes group 0, so groups 1 to n are yielded and the full match
                // is skipped. For example, "a1b2" with "([a-z])(\d)" yields a, 1, b, 2.
                if (match.Groups.Count > 1)
                {
                    for (int i = 1; i < match.Groups.Count; i++)
                    {
                        yield return match.Groups[i].Value;
                    }
                }
                else
                {
                    yield return match.Value; // Complete match
                }
            }
        }

        public static string? RegexMatch(this string s, string pattern) => s.RegexEnumerate(pattern).FirstOrDefault();
        /// <summary>
        /// True whenever any match exists, even one whose value is empty.
        /// </summary>
        public static bool RegexMatches(this string s, string pattern) => s.RegexMatch(pattern) != null;

        static readonly char[] wildcards = new char[] { '*', '?' };

        public static bool ContainsWildcards(this string s) => s.IndexOfAny(wildcards) >= 0;

        // Alias for DelimitedString("\n")
        public static string? NewLineDelimitedString(this IEnumerable<string> values) => values.DelimitedString("\n");

        // Alias for DelimitedString(", ")
        public static string? CommaDelimitedString(this IEnumerable<string> values) => values.DelimitedString(", ");

        // Alias for DelimitedString(" ")
        public static string? JoinWithSpaces(this IEnumerable<string> values) => values.DelimitedString(" ");

        public static string? DelimitedString(this IEnumerable<string> values, string delimiter)
        {
            // Only a null sequence gives null; an empty sequence gives "".
            if (values == null)
                return null;
            return string.Join(delimiter, values);
        }
    }
}
