/*
 * Single-exception overloads that wrap the accepted type in a one-element array and forward to the
 * array-taking Run overloads of the partial class.
 */
namespace SimpleBackup.Util
{
    public partial class FuncTry
    {
        public static T Run<T>(Func<T> action, int retries, Type acceptedException)
            => Run(action, retries, new Type[] { acceptedException });

        public static void Run(Action action, Action exceptionAction, int retries, Type acceptedException)
            => Run(action, exceptionAction, retries, new Type[] { acceptedException });
    }
}
