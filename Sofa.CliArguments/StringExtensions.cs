/*
 * Splits a line into words honoring double quotes, and quotes a word containing white space when
 * words are joined back.
 */
using System.Text;

namespace Sofa.CliArguments.Util;

public static class StringExtensions
{
    /// <summary>
    /// Splits at white space; words in double quotes stay together, without their quotes.
    /// </summary>
    public static string[] SplitConsiderDoubleQuotes(this string value)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false;
        bool inWord = false;
        foreach (char c in value)
        {
            if (c == '"')
            {
                // A quote also marks a word as begun, so "" yields an empty word.
                quoted = !quoted;
                inWord = true;
            }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                // Runs of white space end the word once and add no empty words.
                if (inWord)
                {
                    words.Add(word.ToString());
                    word.Clear();
                    inWord = false;
                }
            }
            else
            {
                // Quoted and unquoted parts join: a"b c"d gives the single word "ab cd".
                word.Append(c);
                inWord = true;
            }
        }
        if (inWord)
        {
            words.Add(word.ToString());
        }
        return words.ToArray();
    }

    internal static string QuoteIfSpaces(string word) => word.Any(char.IsWhiteSpace) ? $"\"{word}\"" : word;
}
