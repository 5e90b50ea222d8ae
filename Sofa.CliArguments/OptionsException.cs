/*
 * Reports invalid command-line input, such as an unknown key.
 */
namespace Sofa.CliArguments;

public class OptionsException : Exception
{
    public OptionsException(string message) : base(message)
    {
    }
}
