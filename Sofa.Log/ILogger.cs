/*
 * Logging surface with one method per severity, a read-only name and a settable prefix.
 */
namespace Sofa.Log;

public interface ILogger
{
    string LogPrefix { get; set; }
    string Name { get; }

    void Trace(string message);
    void Debug(string message);
    void Info(string message);
    void Warn(string message);
    void Error(string message);
    void Fatal(string message);
}
