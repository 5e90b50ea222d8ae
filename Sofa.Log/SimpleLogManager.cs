/*
 * Writes each accepted line to every TextWriter target added to it. Each GetLogger call creates a
 * new SimpleLogger bound to this instance, and that logger reads the writer list and the filter at
 * write time. The default Filter accepts everything; setting it to null turns filtering off.
 */
using System.Text;

namespace Sofa.Log;

public class SimpleLogManager : ILogManager, ILogManagerFilter
{
    private readonly List<TextWriter> writers = new List<TextWriter>();
    public Filter? Filter { get; set; } = new Filter();

    /// <summary>
    /// Typed access to the global manager; it throws when LogManager.CurrentLogManager holds a
    /// different implementation.
    /// </summary>
    public static SimpleLogManager CurrentLogManager
    {
        get
        {
            if (LogManager.CurrentLogManager is not SimpleLogManager simpleLogManager)
                throw new ArgumentException("CurrentLogManager (" + LogManager.CurrentLogManager?.GetType().Name + ") is not a SimpleLogManager");
            return simpleLogManager;
        }
    }
    
    public IEnumerable<TextWriter> Writers => writers;

    public LoggerNames LoggerNames => new LoggerNames(loggerList.LoggerNames);

    /// <summary>
    /// Requesting the same name twice creates two loggers, and the name then appears twice in
    /// LoggerNames.
    /// </summary>
    public ILogger GetLogger(string name) => loggerList.Add(new SimpleLogger(name, this));

    
    ~SimpleLogManager()
    {
        // The console writer is shared by the whole process, so it stays open.
        foreach (var writer in writers.Where(writer => writer != Console.Out))
        {
            // At exit the runtime may have finalized a file target's stream already.
            try { writer.Close(); } catch (ObjectDisposedException) { }
        }
    }


    public SimpleLogManager AddTarget(TextWriter writer)
    {
        writers.Add(writer);
        return this;
    }

    public SimpleLogManager AddTarget(string fileName)
    {
        // The file is truncated rather than appended to, and the finalizer closes this writer.
        AddTarget(new StreamWriter(fileName, false, Encoding.UTF8));
        return this;
    }

    private LoggerList loggerList = new LoggerList();
}
