/*
 * Builds a 14-character identifier by picking each character at random from the 26 lowercase
 * letters and ten digits, using a new Random on every call.
 */
using System.Text;

namespace SimpleBackup.Util
{
    public class GuidGen
    {
        const string LOWER = "abcdefghijklmnopqrstuvwxyz";
        const string NUMBERS = "0123456789";
        const int LENGTH = 14;

        public static string NewGuid()
        {
            var r = new Random();
            StringBuilder builder = new StringBuilder(LENGTH);
            var sb = new StringBuilder();
            sb.Append(LOWER);
            sb.Append(NUMBERS);
            var length = sb.Length;

            for (var i = 0; i < LENGTH; i++)
            {
                // r.Next(36) returns 0 to 35, a valid index into the 36-character alphabet.
                builder.Append(sb[r.Next(length)]);
            }

            return builder.ToString();
        }
    }
}
