/*
 * Opens a file or URL through the Windows shell, so the program registered for its type or scheme
 * handles it; the call returns after launch without waiting.
 */
using System.Diagnostics;

namespace SimpleBackup.Util
{
    /// <summary>
    /// Starts information tools for a supplied file
    ///
    /// When fileName is set to a non-existent file,
    /// i.e. a non-existing url, an exception is thrown.
    /// </summary>
    public class Process2
    {
        /// <summary>
        /// Start a tool for a supplied HTML file or URL
        /// </summary>
        /// <param name="fileName">File name or URL to start</param>
        public static void Start(string fileName)
        {
            var startInfo = new ProcessStartInfo(fileName);

            // Respect file type associations
            startInfo.UseShellExecute = true;

            // Start the specified file
            Process.Start(startInfo);
        }
    }
}
