/*
 * Exception that carries a parse error message, a line number and a list of operations; Message is
 * overridden so the given text replaces the base default.
 */
namespace SimpleBackup.Util
{
    public class StringParseException : Exception
    {
        public override string Message { get; }
        public int LineNo { get; }
        public IEnumerable<string> Operations { get; }

        public StringParseException(string message, int lineNo, IEnumerable<string> operations)
        {
            Message = message;
            LineNo = lineNo;
            Operations = operations;
        }
    }
}
