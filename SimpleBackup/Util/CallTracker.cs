/*
 * Throws on the second and every later call to AssertCalledOnlyOnce on the same instance; the
 * first call only sets the flag, and nothing ever resets it.
 */
namespace SimpleBackup.Util
{
    public class CallTracker
    {
        private bool called = false;

        public void AssertCalledOnlyOnce()
        {
            if (called)
            {
                throw new ArgumentException("This method has been called more than once. " +
                    "It is used by methods that want to ensure they are called only once.");
            }
            called = true;
        }
    }
}
