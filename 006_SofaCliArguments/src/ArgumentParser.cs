using Sofa.CliArguments.Util;

namespace Sofa.CliArguments;

public class ArgumentParser
{
    public bool ExceptionOnUnknownOption { get; set; } = true;

    /// <summary>
    /// Calls the handler of each key in the order of the arguments. A word after a key that is no
    /// key itself is the key's value if the handler reads it. The other words go together to the <see cref="OptionKeys.Keyless"/> option, and
    /// <see cref="OptionKeys.Empty"/> is called when there are no arguments at all.
    /// </summary>
    public void Parse(Arguments arguments, Options options)
    {
        string[] words = arguments.AsArray;
        string optionHelp = options.OptionHelp;

        if (words.Length == 0)
        {
            options.Find(OptionKeys.Empty)?.OnOption(new OptionArgs(null, optionHelp));
            return;
        }

        var keylessWords = new List<string>();
        for (int i = 0; i < words.Length; i++)
        {
            string word = words[i];
            string? next = i + 1 < words.Length && !IsKey(words[i + 1]) ? words[i + 1] : null;
            if (!IsKey(word))
            {
                keylessWords.Add(word);
            }
            else if (options.Find(word) is { } option)
            {
                var optionArgs = new OptionArgs(next, optionHelp);
                option.OnOption(optionArgs);
                if (optionArgs.ValueRead && next != null) i++;
            }
            else if (ExceptionOnUnknownOption)
            {
                throw new OptionsException("Unknown option: " + word);
            }
        }

        if (keylessWords.Any())
        {
            string value = string.Join(" ", keylessWords.Select(StringExtensions.QuoteIfSpaces));
            options.Find(OptionKeys.Keyless)?.OnOption(new OptionArgs(value, optionHelp));
        }
    }

    private static bool IsKey(string word) => word.Length > 1 && word[0] == '-' && !double.TryParse(word, out _);
}
