/*
 * Daily retention under key "d": the same calendar date counts as one period, and by default three
 * distinct days are kept.
 */
namespace SimpleBackup.FileFilter.RestrictionItems;

public class RestrictionPeriodDaily : RestrictionPeriod
{
    public override int OrderNo { get; } = 2;

    public RestrictionPeriodDaily() : base("d")
	{
		MaxCopies = 3;
	}

    protected override bool SamePeriod(DateTime dateA, DateTime dateB)
    {
        return dateA.Year == dateB.Year 
               && dateA.Month == dateB.Month
               && dateA.Day == dateB.Day;
    }
}
