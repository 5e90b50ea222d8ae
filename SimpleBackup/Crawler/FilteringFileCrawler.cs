/*
 * Crawls from a given start directory and passes on crawler events only for files and directories
 * whose names match a search pattern, checked by FileLib.FileNameMatches on each event. One
 * constructor takes a cancellation token; the other crawls without one.
 */
using System.IO;
using SimpleBackup.FileFilter;
using SimpleBackup.IO;
using System.Threading;

namespace SimpleBackup.Crawler;

/// <summary>
/// Implementation of <see cref="FileCrawler"/> filters by 
/// argument searchPattern
/// </summary>
public class FilteringFileCrawler : FileCrawler
{
    private readonly string searchPattern;

    /// <summary>
    /// Ctor
    /// raises ArgumentException in case of wrong argument
    /// </summary>
    public FilteringFileCrawler(
        DirectoryInfo startDirectory, 
        string searchPattern,
        CancellationToken cancellationToken) : base(startDirectory, cancellationToken)
    {
        this.searchPattern = searchPattern;
    }

    /// <summary>
    /// Ctor
    /// raises ArgumentException in case of wrong argument
    /// </summary>
    public FilteringFileCrawler(
        DirectoryInfo startDirectory, 
        string searchPattern) : base(startDirectory)
    {
        this.searchPattern = searchPattern;
    }

    /// <summary>
    /// Filtering only suppresses the event: a directory named docs under pattern *.txt raises no
    /// DirectoryFound, but the crawler still enters it and reports a.txt inside.
    /// </summary>
    protected override void OnDirectoryFound(DirEventArgs dirEventArgs)
    {
        if (FileLib.FileNameMatches(dirEventArgs.Directory.Name, searchPattern))
        {
            RaiseDirectoryFound(dirEventArgs);
        }
    }

    protected override void OnFileFound(FileEventArgs fileEventArgs)
    {
        if (FileLib.FileNameMatches(fileEventArgs.File.Name, searchPattern))
        {
            RaiseFileFound(fileEventArgs);
        }
    }

    protected override void OnFileProcessed(FileEventArgs fileEventArgs)
    {
        if (FileLib.FileNameMatches(fileEventArgs.File.Name, searchPattern))
        {
            RaiseFileProcessed(fileEventArgs);
        }
    }

    /// <summary>
    /// A directory must match the pattern to get its processed event as well as its found event.
    /// </summary>
    protected override void OnDirectoryProcessed(DirProcessedEventArgs dirProcessedEventArgs)
    {
        if (FileLib.FileNameMatches(dirProcessedEventArgs.Directory.Name, searchPattern))
        {
            RaiseDirectoryProcessed(dirProcessedEventArgs);
        }
    }
}
