/*
 * Read-only sequence of logger names that prints as a comma-separated list. It wraps the given
 * sequence without copying it, so the lazy query passed in by SimpleLogManager also shows loggers
 * added after construction.
 */
using System.Collections;

namespace Sofa.Log;

public class LoggerNames : IEnumerable<string>
{
    private readonly IEnumerable<string> loggerNames;

    public LoggerNames(IEnumerable<string> loggerNames)
    {
        this.loggerNames = loggerNames;
    }
    
    public IEnumerator<string> GetEnumerator() => loggerNames.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    public override string ToString() => string.Join(", ", loggerNames);
}
