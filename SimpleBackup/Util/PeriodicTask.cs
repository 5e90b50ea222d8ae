/*
 * Runs an action each time the period elapses until cancelled, so the first call comes after one
 * full delay. Cancelling during the delay makes Task.Delay throw, and the returned task then ends
 * as cancelled.
 */
namespace SimpleBackup.Util
{
    public class PeriodicTask
    {
        private PeriodicTask()
        {
        }

        public static async Task Run(TimeSpan period, CancellationToken cancellationToken, Action action)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                await Task.Delay(period, cancellationToken);
                if (!cancellationToken.IsCancellationRequested)
                    action();
            }
        }
    }
}
