/*
 * Contract for a manager that hands out named loggers and exposes the names of its loggers.
 */
namespace Sofa.Log;

public interface ILogManager
{
    ILogger GetLogger(string name);
    LoggerNames LoggerNames { get; }
}
