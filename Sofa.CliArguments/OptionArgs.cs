namespace Sofa.CliArguments;

/// <summary>
/// What an option's handler gets: its value and the help of all options.
/// The word after a key is the key's value only if the handler reads <see cref="Value"/>.
/// </summary>
public class OptionArgs
{
    private readonly string? value;

    internal bool ValueRead { get; private set; }

    public string? Value
    {
        get
        {
            ValueRead = true;
            return value;
        }
    }

    public string OptionHelp { get; }

    internal OptionArgs(string? value, string optionHelp)
    {
        this.value = value;
        OptionHelp = optionHelp;
    }
}
