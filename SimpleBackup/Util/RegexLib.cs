/*
 * Turns a wildcard pattern into a regular expression: the text is escaped, then ? matches any one
 * character and * any run of characters. With substring false, the result is anchored with ^ and
 * $, so the whole input must match; for example "file?.*" becomes "^file.\..*$".
 */
using System.Text.RegularExpressions;

namespace SimpleBackup.Util
{
    /// <summary>
    /// Helper functions for Regexor source generators
    /// </summary>
    class RegexLib
    {
        /// <summary>
        /// Converts a simplified input string into a regular expression pattern
        /// </summary>
        /// <param name="s">input pattern that may contain asterisk (*) and question mark (?) wildcards</param>
        /// <param name="substring">if true, result pattern allows the input pattern to occur elsewhere in the source string and not just within the full string</param>
        /// <returns></returns>
        public static string WildCardToRegexPattern(string s, bool substring)
        {
            // Escape all regex special characters. An asterisk (*) becomes "\*" and a question mark (?) becomes "\?"
            var regex = Regex
                .Escape(s)
                .Replace("\\?", ".")
                .Replace("\\*", ".*");

            // Matching is case-sensitive unless the caller sets options, and . does not match a
            // newline by default, so * stops at line breaks.
            if (substring)
            {
                // search matches can be preceeded and followed by any a symbol (e.g. ".Console" or "AlternativeConsole")
                return $"{regex}";
            }
            else
            {
                // search matches must begin and end with the input pattern
                return $"^{regex}$";
            }
        }
    }
}
