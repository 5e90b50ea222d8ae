/*
 * Walks text in order: each TakeRegex call matches a pattern in the unconsumed remainder, passes
 * trimmed capture values to a callback, then cuts the text after the last match.
 */
using System.Text.RegularExpressions;

namespace SimpleBackup.Util;

public class StringParser
{
    private string input;

    public StringParser(string input)
    {
        this.input = input;
    }

    public StringParser TakeRegex(string pattern, Action<IEnumerable<string>> setValues)
    {
        var matches = Regex.Matches(input, pattern, RegexOptions.Multiline).AsEnumerable();

        // Group 0 is the whole match, so only numbered captures are yielded, lazily, as the
        // callback enumerates.
        IEnumerable<string> Values()
        {
            foreach (var match in matches)
            {
                for (int i = 1; i < match.Groups.Count; i++)
                {
                    yield return match.Groups[i].Value.Trim();
                }
            }
        }

        setValues(Values());

        // With no match, the remainder stays unchanged.
        if (matches.Any())
        {
            input = input.Substring(matches.Last().Index + matches.Last().Value.Length, input.Length - matches.Last().Index - matches.Last().Value.Length);
        }

        return this;
    }
}
