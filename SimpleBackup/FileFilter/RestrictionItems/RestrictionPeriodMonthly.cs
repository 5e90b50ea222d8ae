/*
 * Monthly retention under key "m": same year and month. With the default MaxCopies of 1, this item
 * marks every previous backup for deletion.
 */
namespace SimpleBackup.FileFilter.RestrictionItems;

public class RestrictionPeriodMonthly : RestrictionPeriod
{
    public override int OrderNo { get; } = 4;

    public RestrictionPeriodMonthly() : base("m")
	{
		MaxCopies = 1;
	}

    protected override bool SamePeriod(DateTime dateA, DateTime dateB)
    {
        return dateA.Year == dateB.Year
               && dateA.Month == dateB.Month;
    }
}
