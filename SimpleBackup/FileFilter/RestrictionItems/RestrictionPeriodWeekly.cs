/*
 * Weekly retention under key "w": dates must be under seven days apart and share a Monday-based
 * FirstFullWeek number, which stops equal week numbers in different years from matching.
 */
using System.Globalization;

namespace SimpleBackup.FileFilter.RestrictionItems;

public class RestrictionPeriodWeekly : RestrictionPeriod
{
    public override int OrderNo { get; } = 3;

    public RestrictionPeriodWeekly() : base("w")
	{
		MaxCopies = 1;
	}

    protected override bool SamePeriod(DateTime dateA, DateTime dateB)
    {
        Calendar calendar = DateTimeFormatInfo.CurrentInfo.Calendar;
        return Math.Abs((dateA - dateB).TotalDays) < 7 &&
                calendar.GetWeekOfYear(dateA, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday) ==
                calendar.GetWeekOfYear(dateB, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
    }
}
