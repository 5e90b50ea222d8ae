/*
 * Case-insensitive path checks that compare lowercased FullName strings. They test whether a path
 * lies under a base directory at any depth or directly in it, and each test has a throwing Check
 * variant. GetRelativeDirectory first runs the deep check. It then cuts off the base prefix and,
 * for a file, the file name, returning the directory part relative to the base.
 */
namespace SimpleBackup.Util
{
    /// <summary>
    /// Path-related helper functions
    /// </summary>
    public class PathLib
    {
        /// <summary>
        /// Gets the relative part of a directory
        /// </summary>
        /// <param name="baseDirectory">Must be in the parent tree of fileOrDirectory</param>
        /// <param name="fileOrDirectory">Must be like baseDirectory/relativeDir, where relativeDir may be multiple relative directories, such as "a\b\c"</param>
        /// <exception cref="ArgumentException">May occur if fileOrDirecotry is not part of the parent system of baseDirectory</exception>
        /// <returns>a backslash-free relative dir, such as "a\b\c"</returns>
        public static string GetRelativeDirectory(DirectoryInfo baseDirectory, FileSystemInfo fileOrDirectory)
        {
            CheckWithinSubDirectories(baseDirectory, fileOrDirectory);

            int length;

            // For a file the name is cut off as well, so base C:\a and file C:\a\b\c\f.txt give
            // "\b\c\", which is trimmed to "b\c".
            if (fileOrDirectory is FileInfo fileInfo)
            {
                length = fileInfo.Name.Length;
            }
            else
            {
                // A directory keeps its last segment: base C:\a and directory C:\a\b\c give "b\c",
                // and the base itself gives "".
                length = 0;
            }

            return TrimBackslash(fileOrDirectory.FullName.Substring(
                baseDirectory.FullName.Length,
                fileOrDirectory.FullName.Length - baseDirectory.FullName.Length - length));
        }

        /// <summary>
        /// Tells us, if fileOrDirectory is somewhere in the parent system of baseDirectory (including fileOrDirectory = baseDirectory
        /// </summary>
        /// <param name="baseDirectory"></param>
        /// <param name="fileOrDirectory"></param>
        /// <returns></returns>
        public static bool IsWithinSubDirectories(DirectoryInfo baseDirectory, FileSystemInfo fileOrDirectory)
        {
            string baseDirectoryLower = baseDirectory.FullName.ToLower();
            string fileOrDirectoryLower = fileOrDirectory.FullName.ToLower();

            // A prefix test on the lowercased full paths, each ending in a separator, so the base
            // directory itself counts as within and a sibling such as "Data2" of "Data" does not.
            return (fileOrDirectoryLower.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(baseDirectoryLower.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
        }

        public static void CheckWithinSubDirectories(DirectoryInfo baseDirectory, FileSystemInfo fileOrDirectory)
        {
            if (!IsWithinSubDirectories(baseDirectory, fileOrDirectory))
            {
                throw new ArgumentException(
                    $"file/directory ({fileOrDirectory.FullName}) is not located " +
                    $"within the baseDirectory ({baseDirectory.FullName}) or within one of its subdirectories");
            }
        }

        public static bool IsWithinDirectory(DirectoryInfo baseDirectory, FileSystemInfo fileOrDirectory)
        {
            bool parentDirectoryEquals;

            if (fileOrDirectory is FileInfo fileInfo)
            {
                // A file is directly within the base when its containing directory equals the
                // base, so C:\a\f.txt is within C:\a but C:\a\b\f.txt is not.
                parentDirectoryEquals = fileInfo.Directory!.FullName.ToLower() == baseDirectory.FullName.ToLower();
            }
            else if (fileOrDirectory is DirectoryInfo directoryInfo)
            {
                // For a directory its parent is compared, so the base is not within itself here,
                // unlike in IsWithinSubDirectories.
                parentDirectoryEquals = directoryInfo.Parent!.FullName.ToLower() == baseDirectory.FullName.ToLower();
            }
            else
            {
                throw new ArgumentException("Unknown object type: " + fileOrDirectory.GetType().Name);
            }

            return parentDirectoryEquals;
        }

        public static void CheckWithinDirectory(DirectoryInfo baseDirectory, FileSystemInfo fileOrDirectory)
        {
            if (!IsWithinDirectory(baseDirectory, fileOrDirectory))
            {
                throw new ArgumentException(
                    $"file/directory ({fileOrDirectory.FullName}) is not located " +
                    $"in the baseDirectory ({baseDirectory.FullName})");
            }
        }

        private static string TrimBackslash(string s)
        {
            // Removes every backslash at both ends.
            return s.Trim(new[] { '\\' });
        }
    }
}
