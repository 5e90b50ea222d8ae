using Sofa.CliArguments.Util;

namespace Sofa.CliArguments;

public class ArgumentParser
{
    public bool ExceptionOnUnknownOption { get; set; } = true;

    /// <summary>
    /// Calls the handler of each key in the order in which the options were added, whatever order the keys
    /// were typed in, so that a handler can check the options declared before it. A word after a key that is
    /// no key itself is the key's value if the handler reads it. The other words go together to the
    /// <see cref="OptionKeys.Keyless"/> option after all keyed handlers, and <see cref="OptionKeys.Empty"/>
    /// is called when there are no arguments at all. An unknown key fails before any handler is called.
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

        if (ExceptionOnUnknownOption && words.FirstOrDefault(word => IsKey(word) && options.Find(word) == null) is { } unknownKey)
        {
            throw new OptionsException("Unknown option: " + unknownKey);
        }

        var valueIndexes = new HashSet<int>();
        foreach (var option in options)
        {
            for (int i = 0; i < words.Length; i++)
            {
                if (!IsKey(words[i]) || options.Find(words[i]) != option) continue;
                string? next = i + 1 < words.Length && !IsKey(words[i + 1]) ? words[i + 1] : null;
                var optionArgs = new OptionArgs(next, optionHelp);
                option.OnOption(optionArgs);
                if (optionArgs.ValueRead && next != null) valueIndexes.Add(i + 1);
            }
        }

        var keylessWords = words.Where((word, i) => !IsKey(word) && !valueIndexes.Contains(i)).ToList();
        if (keylessWords.Any())
        {
            string value = string.Join(" ", keylessWords.Select(StringExtensions.QuoteIfSpaces));
            options.Find(OptionKeys.Keyless)?.OnOption(new OptionArgs(value, optionHelp));
        }
    }

    private static bool IsKey(string word) => word.Length > 1 && word[0] == '-' && !double.TryParse(word, out _);
}
