using System;
using System.Collections;
using System.Collections.Generic;

namespace SingingTool.Library
{
    /// <summary>
    /// A list kept in CompareTo order (items that compare equal keep their insertion order), which
    /// marks every item that overlaps another through IsOverlapWithOther after each change.
    /// </summary>
    [Serializable]
    public class SerialOverlapableItemList<T> : IReadOnlyList<T> where T : class, IOverlapable, IComparable
    {
        private readonly List<T> _items = new List<T>();

        public T this[int index] => _items[index];

        public int Count => _items.Count;

        public void Add(T item)
        {
            InsertInOrder(item);
            RefreshOverlaped();
        }

        /// <summary>
        /// Puts each item at its sorted place, then marks the overlaps once.
        /// </summary>
        public void InsertListItemsInOrder(IList<T> items)
        {
            foreach (var item in items)
            {
                InsertInOrder(item);
            }
            RefreshOverlaped();
        }

        public bool Remove(T item)
        {
            bool removed = _items.Remove(item);
            RefreshOverlaped();
            return removed;
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        private void InsertInOrder(T item)
        {
            // Upper bound: the first item that sorts after the new one.
            int low = 0, high = _items.Count;
            while (low < high)
            {
                int mid = (low + high) / 2;
                if (_items[mid].CompareTo(item) <= 0)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            _items.Insert(low, item);
        }

        /// <summary>
        /// Items are sorted by their start, so the items that overlap one item follow it without
        /// a gap: the scan from each item stops at the first later item that does not overlap it.
        /// </summary>
        private void RefreshOverlaped()
        {
            foreach (var item in _items)
            {
                item.Overlaped = false;
            }
            for (int i = 0; i < _items.Count; i++)
            {
                for (int j = i + 1; j < _items.Count && _items[i].IsOverlapWithOther(_items[j]); j++)
                {
                    _items[i].Overlaped = true;
                    _items[j].Overlaped = true;
                }
            }
        }
    }
}
