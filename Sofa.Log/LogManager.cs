/*
 * Static entry point that forwards logger requests and filter access to a replaceable current
 * manager. That manager starts as a SimpleLogManager writing to the console. Replacing
 * CurrentLogManager affects only later calls, because loggers already obtained from a
 * SimpleLogManager keep writing through it.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Sofa.Log;

public class LogManager
{
    static LogManager()
    {
        CurrentLogManager = new SimpleLogManager()
            .AddTarget(Console.Out);
    }

    public static ILogManager CurrentLogManager { get; set; }
    /// <summary>
    /// Maximum number of characters per written line; the default of -1, or any value of zero or
    /// less, turns trimming off.
    /// </summary>
    public static int MaxLogLineLength { get; set; } = -1;
    
    public static ILogger GetLogger(string name) => CurrentLogManager.GetLogger(name);

    /// <summary>
    /// NoInlining keeps this method as its own stack frame, so frame 1 is the caller, and the
    /// caller's declaring type names the logger.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ILogger GetCurrentClassLogger()
    {
        string name = new StackTrace().GetFrame(1).GetMethod().DeclaringType.FullName;
        return CurrentLogManager.GetLogger(name);
    }

    public static LoggerNames LoggerNames => CurrentLogManager.LoggerNames;
    
    public static Filter Filter
    {
        get
        {
            // Both the getter and the setter throw ArgumentException when the current manager has
            // no filter support. The getter can still return null, because the interface property
            // is nullable.
            if (CurrentLogManager is not ILogManagerFilter logManagerFilter)
                throw new ArgumentException("CurrentLogManager (" + CurrentLogManager.GetType().Name + ") does not provide a filter");
            return logManagerFilter.Filter;
        }
        set
        {
            if (CurrentLogManager is ILogManagerFilter logManagerFilter)
            {
                logManagerFilter.Filter = value;
            } 
            else
            {
                throw new ArgumentException("CurrentLogManager (" + CurrentLogManager.GetType().Name + ") does not provide a filter");
            }
        }
    }
}
