/*
 * Immutable bundle of logger name, message text and level that each filter expression is tested
 * against.
 */
namespace Sofa.Log;

public class FilterParams
{
    public string Name { get; }
    public string Message { get; }
    public LogLevel LogLevel { get; }

    public FilterParams(string name, string message, LogLevel logLevel)
    {
        Name = name;
        Message = message;
        LogLevel = logLevel;
    }
}
