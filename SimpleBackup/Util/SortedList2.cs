/*
 * A SortedList whose indexer first adds a missing key with DefaultValue(key), so reading an absent
 * key creates the entry instead of throwing. The indexer hides the base one, so this only works
 * through a SortedList2 reference.
 */
namespace SimpleBackup.Util
{
    public class SortedList2<TKey, TValue> : SortedList<TKey, TValue> where TKey : notnull
    {
        public Func<TKey, TValue> DefaultValue = (TKey key) => default!;

        public SortedList2() { }
        public SortedList2(IComparer<TKey> comparer) : base(comparer) { }

        new public TValue this[TKey key]
        {
            get
            {
                AddIfNotAvailable(key);
                return base[key];
            }
            set
            {
                AddIfNotAvailable(key);
                base[key] = value;
            }
        }

        private void AddIfNotAvailable(TKey key)
        {
            if (ContainsKey(key) == false)
                Add(key, DefaultValue(key));
        }
    }
}
