/*
 * Builds a display string from the executing assembly's name and the first three parts of its
 * version.
 */
using System.Reflection;
using System.Text.RegularExpressions;

namespace SimpleBackup.Init
{
    internal class ApplicationInfo
    {
        public static string NameVersion
        {
            get
            {
                var fullVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                var applicationName = Assembly.GetExecutingAssembly().GetName().Name;

                var threePartVersion = Regex.Replace(fullVersion, @"([0-9]*\.)([0-9]*\.)([0-9]*)(\.[0-9]*)", "$1$2$3");

                return $"{applicationName} (v{threePartVersion})";
            }
        }
    }
}
