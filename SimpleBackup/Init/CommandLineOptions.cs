/*
 * Makes a tolerant first pass over the arguments that extracts only the command word and the
 * global --log option. Unknown options are not rejected, so every other switch passes through
 * untouched.
 */
using Sofa.CliArguments;

namespace SimpleBackup.Init;

public class CommandLineOptions
{
    public string Command { get; private set; } = "backup";
    public GlobalOptions Global { get; }
    
    public CommandLineOptions(string[] args)
    {
        var options = new Options();
        // Keeps only the first space-separated word: a value of "status abc.txt" yields "status".
        options.Add(new Option { OptionKeys = OptionKeys.Keyless, OnOption = (optionArgs) => Command = optionArgs.Value.Split(' ')[0] });
        Global = new GlobalOptions();
        options.Add(Global.Options);
        var argumentParser = new ArgumentParser { ExceptionOnUnknownOption = false };
        var arguments = new Arguments { AsArray = args };
        argumentParser.Parse(arguments, options);
    }
}
