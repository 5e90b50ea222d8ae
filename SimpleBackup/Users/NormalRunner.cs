namespace SimpleBackup.Users
{
    /// <summary>
    /// Runs the action as the current user.
    /// </summary>
    public class NormalRunner : IUserRunner
    {
        public void Run(Action action) => action();

        public void Dispose()
        {
        }
    }
}
