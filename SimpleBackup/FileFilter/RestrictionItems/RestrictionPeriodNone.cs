/*
 * Key "a": the period never matches and MaxCopies is -1, so no previous backup is ever marked.
 */
namespace SimpleBackup.FileFilter.RestrictionItems;

public class RestrictionPeriodNone : RestrictionPeriod
{
    public override int OrderNo { get; } = 1;

    public RestrictionPeriodNone() : base("a")
	{
		MaxCopies = -1;
	}

    protected override bool SamePeriod(DateTime dateA, DateTime dateB) => false;
}
