using System.IO;

namespace SimpleBackup.Crawler;

/// <summary>
/// Argument for <see cref="FileEvent"/>
/// </summary>
public class FileEventArgs
{
    public FileInfo File { get; private set; }

    /// <summary>
    /// Ctor
    /// </summary>
    public FileEventArgs(FileInfo file)
    {
        this.File = file;
    }
}

/// <summary>
/// Argument for <see cref="DirEvent"/>
/// </summary>
public class DirEventArgs
{
    public DirectoryInfo Directory { get; private set; }
    public bool Crawl { get; private set; } = true;

    /// <summary>
    /// Ctor
    /// </summary>
    public DirEventArgs(DirectoryInfo directory)
    {
        this.Directory = directory;
    }

    /// <summary>
    /// Setting Crawl to false skips the files and sub directories
    /// of this directory and the following <see cref="DirProcessedEvent"/>
    /// </summary>
    public void DoNotCrawl()
    {
        Crawl = false;
    }
}

/// <summary>
/// Argument for <see cref="DirProcessedEvent"/>
/// </summary>
public class DirProcessedEventArgs
{
    public DirectoryInfo Directory { get; private set; }

    /// <summary>
    /// Ctor
    /// </summary>
    public DirProcessedEventArgs(DirectoryInfo directory)
    {
        this.Directory = directory;
    }
}
