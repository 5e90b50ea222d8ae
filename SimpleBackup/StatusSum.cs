/*
 * Totals every entry in a Status's StatisticsList once, in the constructor, and turns the totals
 * into a progress percentage. An empty list gives zero totals, zero progress and a null StartTime.
 */
using SimpleBackup.Core;

namespace SimpleBackup;

public class StatusSum
{
    public long NoOfFiles { get; }
    public long NoOfFilesEstimated { get; }
    public long NoOfNewFiles { get; }
    public long NoOfExistingFiles { get; }
    public long BytesBackedUp { get; }
    public long NewBytesBackedUp { get; }
    public double MBytesBackedUp { get; }
    public double MBytesBackedUpEstimated { get; }
    public long NoOfErrors { get; }

    public double NoOfFilesDone { get; }

    public double BytesBackedUpDone { get; }

    public double AverageDone { get; }

    public double Percentage { get; }

    public DateTime? StartTime { get; }

    public TimeSpan Duration { get; }

    public StatusSum(Status status)
    {
        NoOfFiles = status.StatisticsList.Sum(statistics => statistics.NoOfFiles);
        NoOfFilesEstimated = status.StatisticsList.Sum(statistics => statistics.NoOfFilesEstimated);
        // The estimate is raised to at least the actual count so the done factor never exceeds 1.
        // For example, 120 files done against an estimate of 100 gives 120/120 = 1.0.
        NoOfFilesEstimated = Math.Max(NoOfFilesEstimated, NoOfFiles);
        NoOfNewFiles = status.StatisticsList.Sum(statistics => statistics.NoOfNewFiles);
        NoOfExistingFiles = NoOfFiles - NoOfNewFiles;
        BytesBackedUp = status.StatisticsList.Sum(statistics => statistics.BytesBackedUp);
        NewBytesBackedUp = status.StatisticsList.Sum(statistics => statistics.NewBytesBackedUp);
        MBytesBackedUp = ToMBytes(BytesBackedUp);
        // Each entry's estimate is converted before summing. A negative byte count turns into NaN,
        // which then carries through the sum and the percentage.
        MBytesBackedUpEstimated = status.StatisticsList.Sum(statistics => ToMBytes(statistics.BytesBackedUpEstimated));
        MBytesBackedUpEstimated = Math.Max(MBytesBackedUpEstimated, MBytesBackedUp);
        NoOfErrors = status.StatisticsList.Sum(statistics => statistics.NoOfErrors);

        NoOfFilesDone = DoneFactor(NoOfFiles, NoOfFilesEstimated);
        BytesBackedUpDone = DoneFactor(MBytesBackedUp, MBytesBackedUpEstimated);
        // For example, files 0.5 done and bytes 0.25 done average to 0.375, so Percentage is 37.5.
        AverageDone = (NoOfFilesDone + BytesBackedUpDone) / 2.0;
        Percentage = 100 * AverageDone;

        StartTime = status.StatisticsList.Min(statistics => statistics.StartTime);
        Duration = TimeSpan.FromTicks(status.StatisticsList.Sum(statistics => statistics.Duration.Ticks));
    }

    /// <summary>
    /// A done value of 0 returns 0 without dividing, so a zero total does not produce 0/0 = NaN.
    /// </summary>
    private double DoneFactor(double done, double total) => done == 0 ? 0 : done / total;

    private static double Verify(double value) => value < 0 ? Double.NaN : value;

    public static double ToMBytes(long noOfBytes) => Verify(noOfBytes) / 1024 / 1024;

    public static double ToGBytes(long noOfBytes) => Verify(noOfBytes) / 1024 / 1024 / 1024;
}
