/*
 * Creates a uniquely named temporary directory, lets tests write files under it, and starts
 * SimpleBackupViewer.exe under mono with HOME and XDG_CONFIG_HOME pointing into that directory, so
 * the program's settings land in SettingsDirectory. Dispose removes the whole tree.
 */
using System.Diagnostics;

namespace SimpleBackup.Tests;

/// <summary>
/// A new temporary directory, deleted at the end; runs the program with it as the home directory.
/// </summary>
public sealed class TestDirectory : IDisposable
{
    /// <summary>
    /// The "N" format leaves the GUID without hyphens, and each instance gets its own directory.
    /// </summary>
    public DirectoryInfo Directory { get; } = System.IO.Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sbtest-" + Guid.NewGuid().ToString("N")));

    public DirectoryInfo? WorkingDirectory { get; set; }

    public DirectoryInfo SettingsDirectory => new(Path.Combine(Directory.FullName, ".config", "SimpleBackup2"));

    public FileInfo File(string relativePath, string? content = null)
    {
        var file = new FileInfo(Path.Combine(Directory.FullName, relativePath));
        // With null content, only a FileInfo is returned and nothing is created; otherwise the
        // missing parent directories are created before writing.
        if (content != null)
        {
            file.Directory!.Create();
            System.IO.File.WriteAllText(file.FullName, content);
        }
        return file;
    }

    /// <summary>
    /// Runs SimpleBackupViewer.exe under Mono as a user would; returns its exit code and output.
    /// </summary>
    public (int ExitCode, string Output) Run(params string[] args)
    {
        // The executable is found next to the test assembly, and each argument is wrapped in
        // double quotes so that arguments with spaces stay whole.
        var startInfo = new ProcessStartInfo("mono", $"\"{Path.Combine(Path.GetDirectoryName(new Uri(typeof(TestDirectory).Assembly.CodeBase).LocalPath)!, "SimpleBackupViewer.exe")}\" " + string.Join(" ", args.Select(arg => $"\"{arg}\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            RedirectStandardInput = true,
            WorkingDirectory = (WorkingDirectory ?? Directory).FullName
        };
        startInfo.EnvironmentVariables["HOME"] = Directory.FullName;
        startInfo.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Directory.FullName, ".config");
        using var process = Process.Start(startInfo)!;
        // Closing stdin gives the program end of input at once, so it cannot wait for typed input.
        process.StandardInput.Close();
        // Stderr is drained asynchronously while stdout is read, so neither pipe can fill and
        // block the child; stderr text is appended after stdout rather than interleaved.
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output + error.Result);
    }

    public void Dispose()
    {
        // An IOException during cleanup is ignored so that it cannot fail the test.
        try
        {
            Directory.Delete(true);
        }
        catch (IOException)
        {
        }
    }
}
