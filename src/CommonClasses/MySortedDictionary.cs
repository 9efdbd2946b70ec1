/*
 * Key-sorted dictionary that can also hand out its values sorted by a separate value comparer;
 * that comparer affects only p_List, never the dictionary's own key order.
 */
using System;
using System.Collections.Generic;

namespace CommonClasses
{
    public class MySortedDictionary<K, V> : SortedDictionary<K, V>, IDisposable
    {
        public IComparer<V> p_Comparer { get; set; }

        public MySortedDictionary()
        {
        }

        public MySortedDictionary(IComparer<V> ValueComparer)
        {
            p_Comparer = ValueComparer;
        }

        public int p_Count => Count;

        public MyList<V> p_List
        {
            get
            {
                var list = new MyList<V>(Values);
                // Without a value comparer the list stays in key order.
                if (p_Comparer != null) list.SortExt(p_Comparer);
                return list;
            }
        }

        public void SortExt(IComparer<V> ValueComparer)
        {
            // Only stores the comparer; values are sorted on each later read of p_List.
            p_Comparer = ValueComparer;
        }

        public bool ContainesKey(K Key)
        {
            return ContainsKey(Key);
        }

        public bool TryAdd(K Key, V Value)
        {
            // Returns false and keeps the existing value when the key is present.
            if (ContainsKey(Key)) return false;
            Add(Key, Value);
            return true;
        }

        public void TryAddOrModify(K Key, V Value)
        {
            this[Key] = Value;
        }

        public bool TryRemove(K Key)
        {
            return Remove(Key);
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
