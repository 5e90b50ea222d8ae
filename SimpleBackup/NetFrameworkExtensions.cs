// .NET APIs that the code calls and .NET Framework 4.8 lacks, supplied as C# 14 extension members
// (part of SimpleBackup; the viewer and the tests see them through InternalsVisibleTo).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

static class NetFrameworkExtensions
{
    extension(Convert)
    {
        // Uppercase, two digits per byte: { 0x0A, 0xFF } gives "0AFF".
        public static string ToHexString(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("X2")));

        // An odd length fails; each pair parses as base 16 in either case, so "0aff" gives { 0x0A,
        // 0xFF }.
        public static byte[] FromHexString(string hex) =>
            hex.Length % 2 != 0
                ? throw new FormatException("The input is not a valid hex string.")
                : Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
    }

    extension(RandomNumberGenerator)
    {
        public static byte[] GetBytes(int count)
        {
            var bytes = new byte[count];
            using var generator = RandomNumberGenerator.Create();
            generator.GetBytes(bytes);
            return bytes;
        }
    }

    extension(string value)
    {
        // Empty entries are kept: "a::b" split at ":" gives "a", "", "b".
        public string[] Split(string separator) => value.Split(new[] { separator }, StringSplitOptions.None);
    }

    extension(MatchCollection matches)
    {
        public IEnumerable<Match> AsEnumerable() => matches.Cast<Match>();
    }

    extension(TimeSpan)
    {
        // Rounds to the nearest tick: 10 ticks divided by 3 gives 3.33, so 3 ticks.
        public static TimeSpan operator /(TimeSpan timeSpan, double divisor) => TimeSpan.FromTicks((long)Math.Round(timeSpan.Ticks / divisor));
    }

    extension(ProcessStartInfo startInfo)
    {
        /// <summary>Adds each argument to Arguments, quoted as a Windows command line needs it.</summary>
        public ArgumentList ArgumentList => new(startInfo);
    }

    public class ArgumentList
    {
        private readonly ProcessStartInfo startInfo;

        public ArgumentList(ProcessStartInfo startInfo) => this.startInfo = startInfo;

        public void Add(string argument)
        {
            // A non-empty word without white space or quotes stays as is; otherwise backslashes
            // before a quote or the end are doubled and quotes escaped, so a"b becomes "a\"b",
            // C:\my dir\ becomes "C:\my dir\\" and an empty word becomes "".
            string quoted = argument.Length > 0 && !argument.Any(c => char.IsWhiteSpace(c) || c == '"')
                ? argument
                : "\"" + Regex.Replace(argument, @"(\\*)(""|$)", match => match.Groups[1].Value + match.Groups[1].Value + (match.Groups[2].Value == "\"" ? "\\\"" : "")) + "\"";
            // Arguments are joined with single spaces.
            startInfo.Arguments = startInfo.Arguments.Length == 0 ? quoted : startInfo.Arguments + " " + quoted;
        }
    }
}
