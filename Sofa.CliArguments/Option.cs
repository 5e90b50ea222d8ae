/*
 * One command-line option: its keys, the handler that receives its value, and its help texts.
 */
namespace Sofa.CliArguments;

public class Option
{
    public OptionKeys OptionKeys { get; set; } = OptionKeys.Keyless;
    public Action<OptionArgs> OnOption { get; set; } = _ => { };
    public string? OptionHelp { get; set; }
    public string? ParametersHelp { get; set; }
}
