namespace Sofa.FileWatch;

/// <summary>
/// Processes the settled files of watchers periodically until it is closed.
/// </summary>
public class SettleTimer
{
    private readonly List<Timer> timers = new();

    public TimeSpan Period { get; } = TimeSpan.FromSeconds(1);

    public void PeriodicallyProcess(SettledFileWatcher watcher)
    {
        lock (timers)
        {
            timers.Add(new Timer(_ => watcher.ProcessSettledFiles(), null, Period, Period));
        }
    }

    public void Close()
    {
        lock (timers)
        {
            timers.ForEach(timer => timer.Dispose());
            timers.Clear();
        }
    }
}
