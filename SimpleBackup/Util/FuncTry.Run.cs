/*
 * Runs an action and repeats it up to the given number of retries as long as it throws one of the
 * accepted exceptions; any other exception, and the accepted one after the last retry, is thrown.
 */
namespace SimpleBackup.Util
{
    public partial class FuncTry
    {
        public static T Run<T>(Func<T> action, int retries, Type[] acceptedExceptions)
        {
            T result = default!;
            Run(() => { result = action(); }, () => { }, retries, acceptedExceptions);
            return result;
        }

        public static void Run(Action action, Action exceptionAction, int retries, Type[] acceptedExceptions)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception e) when (attempt < retries && acceptedExceptions.Any(type => type.IsInstanceOfType(e)))
                {
                    exceptionAction();
                }
            }
        }
    }
}
