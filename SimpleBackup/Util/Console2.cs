/*
 * Reads a line from the console with key echo suppressed, printing one asterisk per typed
 * character and returning the text once Enter is pressed.
 */
using System.Text;

namespace SimpleBackup.Util
{
    /// <summary>
    /// Advanced Console functions
    /// </summary>
    public class Console2
    {
        /// <summary>
        /// Read a line from console and echo each character as asterisk
        /// </summary>
        /// <returns>Typed in line by user</returns>
        public static string ReadLineAsterisk()
        {
            var builder = new StringBuilder();
            ConsoleKey key;

            do
            {
                var keyInfo = Console.ReadKey(intercept: true);
                key = keyInfo.Key;

                if (key == ConsoleKey.Backspace && builder.Length > 0)
                {
                    // Backspace moves the cursor back, overwrites the asterisk with a space and
                    // moves back again; on an empty buffer the key is ignored.
                    Console.Write("\b \b");
                    builder.Remove(builder.Length - 1, 1);
                }
                else if (!char.IsControl(keyInfo.KeyChar))
                {
                    // Only non-control characters get here, so Enter, Tab and Escape never become
                    // part of the result.
                    Console.Write("*");
                    builder.Append(keyInfo.KeyChar);
                }
            } while (key != ConsoleKey.Enter);

            Console.WriteLine();
            return builder.ToString();
        }
    }
}
