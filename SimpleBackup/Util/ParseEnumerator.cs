/*
 * Wraps a sequence of lines for step-by-step parsing. A filter maps each raw line to a value or to
 * null, and lines mapped to null are skipped. The caller reads Current and marks it processed, and
 * the next read of Current then advances. Position counts the raw lines consumed, skipped ones
 * included, starting from -1.
 */
namespace SimpleBackup.Util
{
    /// <summary>
    /// Allows for easier parsing of string lines (e.g. from PDB source code)
    /// </summary>
    class ParseEnumerator
    {
        readonly IEnumerator<string> enumerator;
        readonly Func<string, string?> filter;

        public class Item
        {
            public string Value { get; private set; }
            public bool IsProcessed { get; set; }

            public Item(string value, bool isProcessed)
            {
                Value = value;
                IsProcessed = isProcessed;
            }

            public override string ToString() => $"'{Value}' ({(IsProcessed ? "processed" : "not processed")})";
        }

        public Item? Current
        {
            get
            {
                // The first read moves past the processed placeholder; an unprocessed item is
                // returned again on every read.
                if (current != null && current.IsProcessed)
                    MoveNextFiltered();
                return current;
            }
        }

        bool MoveNextFiltered()
        {
            while (enumerator.MoveNext())
            {
                Position++;
                var enumeratorCurrent = filter(enumerator.Current);
                if (enumeratorCurrent != null)
                {
                    current = new Item(enumeratorCurrent, false);
                    return true;
                }
            }
            // Once the lines run out, Current stays null and HasMoreItems is false from then on.
            current = null;
            return false;
        }

        public bool HasMoreItems => Current != null;

        public ParseEnumerator(IEnumerable<string> lines) : this(lines, (line) => line) { }

        public int Position { get; private set; } = -1;
        /// <summary>
        /// Starts as an already processed dummy, so the first access to Current performs the first
        /// move.
        /// </summary>
        Item? current = new(null, true);

        public ParseEnumerator(IEnumerable<string> lines, Func<string, string?> filter)
        {
            enumerator = lines.GetEnumerator();
            this.filter = filter;
        }

        public static string? RemoveEmptyLine(string line) => string.IsNullOrWhiteSpace(line) ? null : line;
    }
}
