/*
 * Looks for an executable by file name while the object is being built. It searches first in a
 * sub-folder of the Program Files and common folders, then in each PATH entry, then in the App
 * Paths registry values. The first existing directory that holds the file wins, and its FileInfo
 * backs Exists and FullName. If nothing matches, the placeholder stays and Exists reports false.
 */
using Microsoft.Win32;

namespace SimpleBackup.Util
{
    /// <summary>
    /// Signstool.exe and other external programs are exclusively installed when a SDK is installed (either for VS or for Windows SDK).
    /// This class allows for a search in well-known locations.
    /// </summary>
    public class ExternalProgram
    {
        private readonly string fileName;
        private readonly string programSubDir;
        private readonly FileInfo file = new("."); // init to "."-file if no other file has been found (file.Exists is always false.

        public bool Exists { get { return file.Exists; } }
        public string FullName { get { return file.FullName; } }

        public ExternalProgram(string fileName, string programSubDir)
        {
            this.fileName = fileName;
            this.programSubDir = programSubDir;

            // Candidates come lazily in PathsToSearch order, so the search stops at the first hit
            // and later sources, such as the registry, are never read.
            foreach (var path in PathsToSearch())
                if (Directory.Exists(path))
                {
                    var filePath = Path.Combine(path, this.fileName);
                    if (File.Exists(filePath))
                    {
                        file = new FileInfo(filePath);
                        return;
                    }
                }
        }

        IEnumerable<string> PathsToSearch()
        {
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), programSubDir);
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), programSubDir);
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), programSubDir);
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), programSubDir);
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), programSubDir);
            foreach (var path in EnvVarPaths())
                yield return path;
            foreach (var path in AppPaths(fileName))
                yield return path;
        }

        static IEnumerable<string> EnvVarPaths()
        {
            // PATH is split on semicolons, so a trailing ";" produces an empty entry, which
            // Directory.Exists rejects.
            var paths = Environment.GetEnvironmentVariable("path").Split(';');
            foreach (var path in paths)
                yield return path;
        }

        static IEnumerable<string> AppPaths(string fileName)
        {
            object value;

            // An empty value name reads the key's default value; GetValue returns the given null
            // when the key or value is missing, and both the machine and user keys may yield.
            value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\App Paths\" + fileName, "", null);
            if (value != null)
                yield return Path.GetDirectoryName(((string)value).Trim('"'));

            value = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\App Paths\" + fileName, "", null);
            if (value != null)
                yield return Path.GetDirectoryName(((string)value).Trim('"'));
        }
    }
}
