namespace Sofa.CliArguments;

/// <summary>
/// Ends the program without an error, e. g. after the help has been shown.
/// </summary>
public class OptionsExitException : OptionsException
{
    public OptionsExitException() : base("")
    {
    }
}
