using Sofa.CliArguments.Util;

namespace Sofa.CliArguments;

public class Arguments
{
    public string[] AsArray { get; set; } = Array.Empty<string>();

    /// <summary>
    /// The arguments as one line, split like a command line: words in double quotes stay together.
    /// </summary>
    public string AsString
    {
        get => string.Join(" ", AsArray.Select(StringExtensions.QuoteIfSpaces));
        set => AsArray = value.SplitConsiderDoubleQuotes();
    }
}
