/*
 * Orders restriction items by comparing their Key values with CompareTo.
 */
namespace SimpleBackup.FileFilter.RestrictionItems;

public class RestrictionItemComparer : IComparer<RestrictionItem>
{
    public int Compare(RestrictionItem? itemA, RestrictionItem? itemB)
    {
		return itemA.Key.CompareTo(itemB.Key);
    }

}
