/*
 * Orders DateTime values oldest first when built with true and newest first with false, by
 * swapping the operands passed to CompareTo.
 */
namespace SimpleBackup.Util
{
    // Sortieren der Date/Time-Liste
    public class DateTimeComparer : IComparer<DateTime>
    {
        readonly bool ascending;

        public DateTimeComparer(bool ascending)
        {
            this.ascending = ascending;
        }

        public int Compare(DateTime dateA, DateTime dateB)
        {
            if (ascending)
                return dateA.CompareTo(dateB);
            else
                return dateB.CompareTo(dateA);
        }
    }
}
