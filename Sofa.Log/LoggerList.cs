/*
 * Records each logger that SimpleLogManager.GetLogger creates and yields their names in creation
 * order, keeping duplicates.
 */
namespace Sofa.Log;

public class LoggerList
{
    private List<ILogger> loggers = new List<ILogger>();

    public ILogger Add(ILogger logger)
    {
        loggers.Add(logger);
        return logger;
    }

    public IEnumerable<string> LoggerNames => loggers.Select(logger => logger.Name);
}
