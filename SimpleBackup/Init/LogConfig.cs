/*
 * Configures logging from the --log value. Init first denies every logger whose name starts with
 * Sofa.FileWatch, then, if a level was given, adds a filter that accepts that level.
 */
using Sofa.CliArguments;
using Sofa.Log;
using log = Sofa.Log.LogManager;

namespace SimpleBackup.Init;

class LogConfig
{
    public static void Init(string? logLevel)
    {
        DisableFileWatchLogging();
        SetLogLevel(logLevel);
    }

    private static void DisableFileWatchLogging()
    {
        log.Filter.Deny(new GenericFilter(filterParams => filterParams.Name.StartsWith("Sofa.FileWatch")));
    }

    private static void SetLogLevel(string? logLevel)
    {
        if (logLevel != null)
        {
            try
            {
                log.Filter.Accept(new LogLevelFilter(LogLevels.From(logLevel)));
            }
            catch (ArgumentException)
            {
                // An ArgumentException raised while resolving the level name is rethrown as
                // OptionsException naming the bad value; a null level leaves the filter unchanged.
                throw new OptionsException("Unknown log level: " + logLevel);
            }
        }
    }
}
