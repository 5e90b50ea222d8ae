/*
 * Matches an entry when its level is in a fixed LogLevels set, for example
 * LogLevels.From(LogLevel.Warn) for Warn through Fatal.
 */
namespace Sofa.Log;

public class LogLevelFilter : IFilterExpression
{
    private readonly LogLevels logLevels;

    public LogLevelFilter(LogLevels logLevels)
    {
        this.logLevels = logLevels;
    }

    public bool Matches(FilterParams filterParams) => logLevels.Contains(filterParams.LogLevel);
}
