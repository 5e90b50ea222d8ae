using System;
using System.IO;
using System.Threading;

namespace SimpleBackup.Crawler;

/// <summary>
/// Crawls recursive though the file system, starting by
/// <see cref="startDirectory"/>.
/// </summary>
public class FileCrawler
{
    protected DirectoryInfo startDirectory;
    private readonly CancellationToken cancellationToken;
    private bool Abort => cancellationToken.IsCancellationRequested;

    /// <summary>
    /// Event when a new file is found
    /// </summary>
    public event FileEvent FileFound = (_) => { };

    /// <summary>
    /// Event when a file is processed
    /// </summary>
    public event FileEvent FileProcessed = (_) => { };

    /// <summary>
    /// Event when a new directory is found
    /// </summary>
    public event DirEvent DirectoryFound = (_) => { };

    /// <summary>
    /// Event when a directory is processed
    /// </summary>
    public event DirProcessedEvent DirectoryProcessed = (_) => { };

    /// <summary>
    /// Event when an exception is thrown
    /// </summary>
    public event ExceptionEvent ExceptionThrown = (_) => { };

    public bool Recursive { get; set; } = true;
    /// <summary>
    /// True: Stop crawling when an exception is thrown
    /// </summary>
    public bool ThrowExceptions { get; set; } = false;

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="startDirectory">Directory where the crawling starts</param>
    public FileCrawler(DirectoryInfo startDirectory, CancellationToken cancellationToken)
    {
        this.startDirectory = startDirectory;
        this.cancellationToken = cancellationToken;
    }

    public FileCrawler(DirectoryInfo startDirectory) : this(startDirectory, default)
    {
    }

    /// <summary>
    /// Used by inheriting classes
    /// </summary>
    protected FileCrawler()
    {
    }

    /// <summary>
    /// Starts crawling
    /// </summary>
    public void Start() => Crawl(startDirectory);

    private void Crawl(DirectoryInfo directory)
    {
        directory.Refresh();
        if (!directory.Exists) return;

        DirEventArgs dirEventArgs = new(directory);
        TryRun(() => OnDirectoryFound(dirEventArgs), directory);

        if (!dirEventArgs.Crawl) return;
        if (Abort) return;

        TryRun(() =>
        {
            foreach (FileInfo file in directory.GetFiles())
            {
                FileEventArgs fileEventArgs = new(file);
                TryRun(() => OnFileFound(fileEventArgs), file);
                if (Abort) { return; }
                TryRun(() => OnFileProcessed(fileEventArgs), file);
                if (Abort) { return; }
            }

            if (Recursive)
            {
                foreach (DirectoryInfo subDirectory in directory.GetDirectories())
                {
                    Crawl(subDirectory);
                    if (Abort) { return; }
                }
            }
        }
        ,
        directory);

        if (Abort) return;

        DirProcessedEventArgs dirProcessedEventArgs = new(directory);
        TryRun(() => OnDirectoryProcessed(dirProcessedEventArgs), directory);
    }

    /// <summary>
    /// Used to catch exceptions in all protected method executions
    /// and raising ExceptionThrown.
    /// If ThrowExceptions the exception is not caught here.
    /// </summary>
    public void TryRun(Action action, FileInfo currentFile)
    {
        try
        {
            action.Invoke();
        }
        catch (Exception e) when (!ThrowExceptions)
        {
            ExceptionThrown(new ExceptionEventArgs(currentFile, e));
        }
    }

    /// <summary>
    /// Used to catch exceptions in all protected method executions
    /// and raising ExceptionThrown.
    /// If ThrowExceptions the exception is not caught here.
    /// </summary>
    public void TryRun(Action action, DirectoryInfo currentDirectory)
    {
        try
        {
            action.Invoke();
        }
        catch (Exception e) when (!ThrowExceptions)
        {
            ExceptionThrown(new ExceptionEventArgs(currentDirectory, e));
        }
    }

    /// <summary>
    /// Called when a new directory is found.
    /// To be overridden in order to implement filtering.
    /// </summary>
    protected virtual void OnDirectoryFound(DirEventArgs dirEventArgs) =>
        RaiseDirectoryFound(dirEventArgs);

    /// <summary>
    /// Raises DirectoryFound.
    /// To be used by inheriting crawlers only.
    /// </summary>
    protected void RaiseDirectoryFound(DirEventArgs dirEventArgs) =>
        DirectoryFound(dirEventArgs);

    /// <summary>
    /// Called when a new file is found.
    /// To be overridden in order to implement filtering.
    /// </summary>
    protected virtual void OnFileFound(FileEventArgs fileEventArgs) =>
        RaiseFileFound(fileEventArgs);

    /// <summary>
    /// Raises FileFound.
    /// To be used by inheriting crawlers only.
    /// </summary>
    protected void RaiseFileFound(FileEventArgs fileEventArgs) =>
        FileFound(fileEventArgs);

    /// <summary>
    /// Called immediately after OnFileFound.
    /// To be overridden in order to implement filtering.
    /// </summary>
    protected virtual void OnFileProcessed(FileEventArgs fileEventArgs) =>
        RaiseFileProcessed(fileEventArgs);

    /// <summary>
    /// Raises FileProcessed.
    /// To be used by inheriting crawlers only.
    /// </summary>
    protected void RaiseFileProcessed(FileEventArgs fileEventArgs) =>
        FileProcessed(fileEventArgs);

    /// <summary>
    /// Called after enumerating files and directories in a directory 
    /// when the directory's Crawl argument is not set to false.
    /// To be overridden in order to implement filtering.
    /// </summary>
    protected virtual void OnDirectoryProcessed(DirProcessedEventArgs dirProcessedEventArgs) =>
        RaiseDirectoryProcessed(dirProcessedEventArgs);

    /// <summary>
    /// Raises DirectoryProcessed.
    /// To be used by inheriting crawlers only.
    /// </summary>
    protected void RaiseDirectoryProcessed(DirProcessedEventArgs dirProcessedEventArgs) =>
        DirectoryProcessed(dirProcessedEventArgs);

}
