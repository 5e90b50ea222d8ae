/*
 * Set of log levels, built either from an explicit list or from an inclusive range between two
 * levels; LogLevelFilter uses it for membership tests.
 */
namespace Sofa.Log;

public class LogLevels
{
    private readonly HashSet<LogLevel> logLevels;

    public LogLevels(params LogLevel[] logLevels)
    {
        this.logLevels = new HashSet<LogLevel>(logLevels);
    }

    public LogLevels(LogLevel from, LogLevel to)
    {
        logLevels = new HashSet<LogLevel>();
        // This code supports that from > to.
        bool enabled = false; 
        // Levels are walked in ascending order, and the flag toggles at each endpoint. For
        // example, from Error to Debug adds Debug, Info, Warn and Error. When from equals to, the
        // flag never toggles and only that one level is added.
        foreach (LogLevel logLevel in Enum.GetValues(typeof(LogLevel)))
        {
            if (logLevel == from || logLevel == to)
            {
                if (from != to)
                    enabled = !enabled;
                logLevels.Add(logLevel);
            }
            else if (enabled) 
            {
                logLevels.Add(logLevel);
            }
        }
    }

    public bool Contains(LogLevel logLevel) => logLevels.Contains(logLevel);
    
    public static LogLevels From(LogLevel from) => new LogLevels(from, LogLevel.Fatal);
    /// <summary>
    /// Enum.Parse is case-sensitive here and throws for an unknown name, so "Warn" parses but
    /// "warn" throws.
    /// </summary>
    public static LogLevels From(string fromLogLevelString) => From(Enum.Parse<LogLevel>(fromLogLevelString));
    
    public override string ToString() => string.Join(", ", logLevels);
}
