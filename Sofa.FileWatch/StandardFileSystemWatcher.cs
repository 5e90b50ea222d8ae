/*
 * Wraps a FileSystemWatcher on one directory and forwards its events. Creations and content
 * changes both go through OnChanged to Changed, and renames go to Moved; each is logged at debug
 * level first. Deletions are not subscribed, so removing a file raises neither event. Nothing is
 * raised until EnableRaisingEvents is set true, and Dispose releases the inner watcher.
 */
using System.Reflection;
using Sofa.Log;

namespace Sofa.FileWatch;

/// <summary>
/// Watches the files of a directory through a <see cref="FileSystemWatcher"/>: a created or changed
/// file raises <see cref="Changed"/>, a renamed or moved one <see cref="Moved"/>.
/// </summary>
public class StandardFileSystemWatcher : IDisposable
{
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!.FullName);

    private readonly FileSystemWatcher watcher;

    public event FileSystemEventHandler? Changed;
    public event RenamedEventHandler? Moved;

    public StandardFileSystemWatcher(DirectoryInfo directory, bool includeSubdirectories)
    {
        // Only names, last-write times and sizes are watched, so an attribute-only change raises
        // nothing.
        watcher = new FileSystemWatcher(directory.FullName)
        {
            IncludeSubdirectories = includeSubdirectories,
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size
        };
        watcher.Created += OnChanged;
        watcher.Changed += OnChanged;
        watcher.Renamed += (sender, e) =>
        {
            log.Debug($"Moved: {e.OldFullPath} -> {e.FullPath}");
            // The sender is this wrapper, not the inner watcher, so handlers of both events see
            // the same object.
            Moved?.Invoke(this, e);
        };
    }

    public bool EnableRaisingEvents
    {
        get => watcher.EnableRaisingEvents;
        set => watcher.EnableRaisingEvents = value;
    }

    private void OnChanged(object sender, FileSystemEventArgs e)
    {
        log.Debug($"{e.ChangeType}: {e.FullPath}");
        Changed?.Invoke(this, e);
    }

    public void Dispose() => watcher.Dispose();
}
