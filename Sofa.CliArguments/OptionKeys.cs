namespace Sofa.CliArguments;

public class OptionKeys
{
    /// <summary>The words that belong to no option.</summary>
    public static OptionKeys Keyless { get; } = new();

    /// <summary>No arguments at all.</summary>
    public static OptionKeys Empty { get; } = new();

    public IEnumerable<string> Keys { get; }

    public OptionKeys(params string[] keys)
    {
        Keys = keys;
    }

    public bool Contains(string key) => Keys.Contains(key);

    public override string ToString() => string.Join(", ", Keys);
}
