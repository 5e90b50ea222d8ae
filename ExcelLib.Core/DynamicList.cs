/*
 * Wraps a List<T> behind an indexer that, while IsDynamic is true, pads the list with new T()
 * items up to the requested index before reading or writing it. Removal, clearing and enumeration
 * act directly on that same inner list, which derived classes can also reach.
 */
using System.Collections;
using System.Collections.Generic;

namespace ExcelLib.Core
{
    public abstract class DynamicList<T> : IEnumerable<T> where T : new()
    {
        protected List<T> list = new List<T>();
        protected bool IsDynamic { set; get; } = true;
        protected DynamicList()
        {
        }

        public T this[int index]
        {
            get
            {
                // Even a read can grow the list, so reading past the end changes Count.
                AddEmptyItemsUntilIndex(index);
                return list[index];
            }
            set
            {
                AddEmptyItemsUntilIndex(index);
                list[index] = value;
            }
        }

        /// <summary>
        /// With Count 2 and index 4, three new T() items are added, giving Count 5. A negative
        /// index adds nothing, so the following list access throws.
        /// </summary>
        void AddEmptyItemsUntilIndex(int index)
        {
            if (!IsDynamic) return;
            //Prevent out of index by adding empty items
            while (!(list.Count > index))
                list.Add(new T());
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }
        public void Remove(T item)
        {
            list.Remove(item);
        }

        public void Clear()
        {
            list.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        protected static void CheckInnerValuesNotEnumeration(object[] fieldValues)
        {
            foreach (object entry in fieldValues)
            {
                // Strings pass, since IEnumerable<char> is not IEnumerable<object>. Null entries
                // also pass.
                if (entry is IEnumerable<object>)
                {
                    throw new System.ArgumentException("Field value of type IEnumerable<object> not expected (is " + entry.GetType().Name + ")" +
                        "\nAre you missing a .ToArray() statement?");
                }
            }
        }
    }
}
