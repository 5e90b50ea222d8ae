/*
 * Lazily drops null items and empty strings; whitespace-only strings and all other non-null values
 * pass through.
 */
namespace SimpleBackup.Util
{
    public static class EnumerationExtensions
    {
        public static IEnumerable<T> NotEmpty<T>(this IEnumerable<T> items) =>
            items.Where(item => !IsNullOrEmpty(item));

        static bool IsNullOrEmpty(object obj)
        {
            if (obj is string objAsString)
                return string.IsNullOrEmpty(objAsString);
            return obj == null;
        }
    }
}
