using Newtonsoft.Json;
using System;
using System.IO;

namespace SimpleBackup.Crawler;

/// <summary>
/// Argument for <see cref="ExceptionEvent"/>
/// </summary>
public class ExceptionEventArgs
{
    /// <summary>
    /// The <see cref="Exception"/> that caused the error
    /// </summary>
    public Exception Exception { get; }

    /// <summary>
    /// The <see cref="FileSystemInfo"/> instance that was currently 
    /// processed when the exeption was thrown
    /// </summary>
    public FileSystemInfo FileSystemInfo { get; }

    /// <summary>
    /// Ctor
    /// </summary>
    public ExceptionEventArgs(FileSystemInfo fileSystemInfo, Exception e)
    {
        FileSystemInfo = fileSystemInfo;
        Exception = e;
    }

}


/// <summary>
/// Copy of relevant parts of <see cref="ExceptionEventArgs"/>, 
/// containing data that could be stored to file
/// </summary>
public class FileCrawlError
{

    /// <summary>
    /// Full name of the processed file or directory that caused the error
    /// </summary>
    [JsonProperty]
    public string FileFullName { get; private set; }

    /// <summary>
    /// Name of the Exception type
    /// </summary>
    [JsonProperty]
    public string ExceptionName { get; private set; }

    /// <summary>
    /// Exception message
    /// </summary>
    [JsonProperty]
    public string ExceptionMessage { get; private set; }

    /// <summary>
    /// Stack trace
    /// </summary>
    [JsonProperty]
    public string StackTrace { get; private set; }

    /// <summary>
    /// Name of the source of the InnerException
    /// </summary>
    [JsonProperty]
    public string InnerExceptionSource { get; private set; }

    /// <summary>
    /// The message of the InnerException
    /// </summary>
    [JsonProperty]
    public string InnerExceptionMessage { get; private set; }


    /// <summary>
    /// Log message lines
    /// </summary>
    public string[] LogString => new []
    {
        FileFullName, 
        ExceptionName + ": " + ExceptionMessage,
        StackTrace ?? "Stack trace not available", 
        "", 
    };

    /// <summary>
    /// Json ctor
    /// </summary>
    public FileCrawlError()
    {
    }

    /// <summary>
    /// Ctor
    /// </summary>
    public FileCrawlError(ExceptionEventArgs exceptionEventArgs) 
    {
        FileFullName = exceptionEventArgs.FileSystemInfo.FullName;
        ExceptionName = exceptionEventArgs.Exception.GetType().Name;
        ExceptionMessage = exceptionEventArgs.Exception.Message;
        StackTrace = exceptionEventArgs.Exception.StackTrace;
        InnerExceptionSource = exceptionEventArgs.Exception.InnerException?.Source;
        InnerExceptionMessage = exceptionEventArgs.Exception.InnerException?.Message;
    }
}
