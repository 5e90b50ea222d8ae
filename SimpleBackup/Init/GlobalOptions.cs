/*
 * Defines the options that both parsers accept: just --log, whose value goes into LogLevel, which
 * defaults to "Info". Both parsers add this Options list to their own.
 */
using Sofa.CliArguments;
using log = Sofa.Log.LogManager;

namespace SimpleBackup.Init;

public class GlobalOptions
{
    public IEnumerable<Option> Options { get; }
    public string LogLevel { get; private set; } = "Info";

    public GlobalOptions()
    {
        Options = new[]
        {
            new Option {
                OptionKeys = new("--log")
            ,   OnOption = (optionArgs) => LogLevel = optionArgs.Value
            ,   OptionHelp = "Log level (Trace, Debug, Info, Warn, Error, Fatal)"
            }
        };
    }
}
