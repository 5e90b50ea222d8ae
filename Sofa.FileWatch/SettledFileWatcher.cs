using System.Collections.Concurrent;
using System.Reflection;
using Sofa.Log;

namespace Sofa.FileWatch;

/// <summary>
/// Reports a file once it has stopped changing: the events of a <see cref="StandardFileSystemWatcher"/>
/// are held until no further event for that file came within <see cref="SettleTime"/>, then
/// <see cref="Changed"/> or <see cref="Moved"/> is raised once, if the path is then an existing file.
/// An exception of a handler is logged, and the next file is reported.
/// </summary>
public class SettledFileWatcher
{
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!.FullName);

    private readonly ConcurrentDictionary<string, PendingEvent> pendingEvents = new();

    public TimeSpan SettleTime { get; set; } = TimeSpan.FromSeconds(2);

    public event FileSystemEventHandler? Changed;
    public event FileSystemEventHandler? Moved;

    public SettledFileWatcher(StandardFileSystemWatcher watcher)
    {
        watcher.Changed += (_, e) => pendingEvents.AddOrUpdate(e.FullPath,
            path => new PendingEvent(e, moved: false),
            (path, pending) => new PendingEvent(e, pending.Moved));
        watcher.Moved += (_, e) =>
        {
            pendingEvents.TryRemove(e.OldFullPath, out PendingEvent _);
            pendingEvents[e.FullPath] = new PendingEvent(e, moved: true);
        };
    }

    /// <summary>
    /// Raises the events of the files that have settled.
    /// </summary>
    public void ProcessSettledFiles()
    {
        DateTime settledBefore = DateTime.Now - SettleTime;
        foreach (var pair in pendingEvents.Where(pair => pair.Value.Time <= settledBefore).ToArray())
        {
            if (!((ICollection<KeyValuePair<string, PendingEvent>>)pendingEvents).Remove(pair))
            {
                continue;
            }
            if (!File.Exists(pair.Key))
            {
                log.Debug($"Settled, but no file (anymore): {pair.Key}");
                continue;
            }
            log.Debug($"Settled: {pair.Key}");
            try
            {
                (pair.Value.Moved ? Moved : Changed)?.Invoke(this, pair.Value.EventArgs);
            }
            catch (Exception exception)
            {
                log.Error($"{pair.Key}: {exception.GetType()}: {exception.Message}");
            }
        }
    }

    private class PendingEvent
    {
        public FileSystemEventArgs EventArgs { get; }
        public bool Moved { get; }
        public DateTime Time { get; } = DateTime.Now;

        public PendingEvent(FileSystemEventArgs eventArgs, bool moved)
        {
            EventArgs = eventArgs;
            Moved = moved;
        }
    }
}
