using System.Globalization;

namespace SimpleBackup.Core;

/// <summary>
/// Each backup cycle writes into a sub-directory of the target named after its start time.
/// </summary>
public static class BackupSubDirectories
{
    private const string format = "yyyy-MM-dd_HH-mm-ss";

    /// <summary>
    /// The current time to the second, as a sub-directory name holds it.
    /// </summary>
    public static DateTime Now
    {
        get
        {
            DateTime now = DateTime.Now;
            return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, now.Kind);
        }
    }

    public static string GetSubdirectoryName(DateTime dateTime) => dateTime.ToString(format, CultureInfo.InvariantCulture);

    public static string GetNewName() => GetSubdirectoryName(Now);

    public static DateTime GetDateTime(string name) => DateTime.ParseExact(name, format, CultureInfo.InvariantCulture);

    /// <summary>
    /// The backup sub-directories of the directory, newest first.
    /// </summary>
    public static IEnumerable<DirectoryInfo> GetDirectories(DirectoryInfo directory) =>
        !directory.Exists
            ? Enumerable.Empty<DirectoryInfo>()
            : directory.GetDirectories()
                .Where(subDirectory => DateTime.TryParseExact(subDirectory.Name, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                .OrderByDescending(subDirectory => subDirectory.Name, StringComparer.Ordinal)
                .ToArray();
}
