/*
 * Holds the shared state of one backup run: its state, a statistics entry per source, disk size
 * figures and a cancellation source. Only members marked JsonProperty are serialized. StopBackup
 * cancels the token that CancellationToken exposes.
 */
using Newtonsoft.Json;
using SimpleBackup.Data;
using SimpleBackup.Core;
using SimpleBackup.Crawler;

namespace SimpleBackup;

public class Status
{
    [JsonProperty]
    public BackupState State { get; set; } = BackupState.Running;

    [JsonProperty]
    public BackupStatistics CurrentStatistics { get; set; }

    [JsonIgnore]
    public IEnumerable<ExceptionEventArgs> Errors => StatisticsList.SelectMany(statistics => statistics.Errors);

    public CancellationToken CancellationToken => cts.Token;

    public void StopBackup() => cts.Cancel();

    [JsonProperty]
    public List<BackupStatistics> StatisticsList { get; } = new();

    private readonly CancellationTokenSource cts = new();

    /// <summary>
    /// Both disk figures stay at -1 until they are set.
    /// </summary>
    [JsonProperty]
    public long DiskSizeBytes { get; set; } = -1;

    [JsonProperty]
    public long DiskUsedBytes { get; set; } = -1;
}
