/*
 * Yearly retention under key "y": the same calendar year is one period; up to 1000 distinct years
 * are kept.
 */
namespace SimpleBackup.FileFilter.RestrictionItems;

public class RestrictionPeriodYearly : RestrictionPeriod
{
    public override int OrderNo { get; } = 5;

    public RestrictionPeriodYearly() : base("y")
	{
		MaxCopies = 1000;
	}

    protected override bool SamePeriod(DateTime dateA, DateTime dateB)
    {
        return dateA.Year == dateB.Year;
    }
}
