/*
 * Every level method calls WriteLine. WriteLine adds the prefix, runs the manager's filter on the
 * prefixed text, and writes the line to every target after trimming it to
 * LogManager.MaxLogLineLength.
 */
namespace Sofa.Log;

public class SimpleLogger : ILogger
{
    private readonly SimpleLogManager simpleLogManager;

    public string Name { get; }
    public string LogPrefix { get; set; } = "";

    public SimpleLogger(string name, SimpleLogManager simpleLogManager)
    {
        Name = name;
        this.simpleLogManager = simpleLogManager;
    }

    public void Trace(string message)
    {
        WriteLine(message, LogLevel.Trace);
    }

    public void Debug(string message)
    {
        WriteLine(message, LogLevel.Debug);
    }

    public void Info(string message)
    {
        WriteLine(message, LogLevel.Info);
    }

    public void Warn(string message)
    {
        WriteLine(message, LogLevel.Warn);
    }

    public void Error(string message)
    {
        WriteLine(message, LogLevel.Error);
    }

    public void Fatal(string message)
    {
        WriteLine(message, LogLevel.Fatal);
    }

    private void WriteLine(string line, LogLevel logLevel)
    {
        // The prefix is added before filtering, so regex filters see it as part of the message.
        line = LogPrefix + line;
        if (MessageAccepted(line, logLevel))
        {
            foreach (var writer in simpleLogManager.Writers)
            {
                // Each writer is flushed per line, so nothing from this call is left in a writer's
                // buffer when it returns.
                writer.WriteLine(TrimForLog(line, LogManager.MaxLogLineLength));
                writer.Flush();
            }
        }
    }

    private bool MessageAccepted(string message, LogLevel logLevel) =>
        simpleLogManager.Filter is null || simpleLogManager.Filter.Accepts(new FilterParams(Name, message, logLevel));

    /// <summary>
    /// Cuts lines longer than the limit and marks the cut. For example, with a limit of 5,
    /// "abcdefgh" becomes "abcde (...)", six characters over the limit. A line within the limit, or
    /// any limit of zero or less, comes back unchanged.
    /// </summary>
    public static string TrimForLog(string line, int maxLogLineLength)
    {
        if (maxLogLineLength <= 0)
            return line;
        int to;
        string addToEnd;
        if (line.Length > maxLogLineLength)
        {
            to = maxLogLineLength;
            addToEnd = " (...)";
        }
        else
        {
            to = line.Length;
            addToEnd = "";
        }
        return line.Substring(0, to) + addToEnd;
    }
}
