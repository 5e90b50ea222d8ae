/*
 * Crawls from a start directory and a name pattern that are both parsed from one argument. It
 * raises crawler events only for files and directories whose names match the pattern. The
 * parameterless base constructor supplies no cancellation token.
 */
using System.IO;
using SimpleBackup.FileFilter;
using SimpleBackup.IO;
using System;

namespace SimpleBackup.Crawler;

/// <summary>
/// Implementation of <see cref="FileCrawler"/> filters by 
/// argument dirLikeArgument
/// </summary>
public class DirLikeFileCrawler : FileCrawler
{
    private readonly string searchPattern;

    /// <summary>
    /// Ctor
    /// raises ArgumentException in case of wrong argument
    /// </summary>
    public DirLikeFileCrawler(DirectoryInfo workingDirectory, string dirLikeArgument)
    {
        string[] splitArgument = dirLikeArgument.Split('\\');

        if (splitArgument.Length == 0)
        {
            throw new ArgumentException("No argument found");
        }

        searchPattern = "*.*";

        // First the whole argument is tried as a directory, rooted or relative to the working
        // directory; if it exists, the pattern stays *.* and every entry matches.
        startDirectory =
            Path.IsPathRooted(dirLikeArgument) 
                ? new DirectoryInfo(dirLikeArgument)
                : workingDirectory.SubDirectory(dirLikeArgument);

        if (!startDirectory.Exists)
        {

            // A single segment such as *.txt is taken as the pattern and crawled from the working
            // directory.
            if (splitArgument.Length == 1)
            {
                searchPattern = dirLikeArgument;
                startDirectory = workingDirectory;
            }
            else
            {
                searchPattern = splitArgument[^1];
                
                // Drops the pattern and its backslash: for docs\*.txt the pattern *.txt has length
                // 5, so 6 characters go and docs becomes the start directory.
                string startDirectoryArgument = dirLikeArgument[..^(searchPattern.Length + 1)];

                startDirectory =
                    Path.IsPathRooted(startDirectoryArgument)
                        ? new DirectoryInfo(startDirectoryArgument)
                        : workingDirectory.SubDirectory(startDirectoryArgument);
            }
        }
    }

    /// <summary>
    /// A directory whose name does not match raises no event, yet Crawl stays true, so its files
    /// and subdirectories are still visited. The start directory itself must match to be reported.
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

    protected override void OnDirectoryProcessed(DirProcessedEventArgs dirProcessedEventArgs)
    {
        if (FileLib.FileNameMatches(dirProcessedEventArgs.Directory.Name, searchPattern))
        {
            RaiseDirectoryProcessed(dirProcessedEventArgs);
        }
    }
}
