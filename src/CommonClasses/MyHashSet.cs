/*
 * HashSet with list-style add helpers and a Dispose that only clears the set. Every AddRange and
 * TryAddRange overload maps to UnionWith, so duplicates are skipped silently.
 */
using System;
using System.Collections.Generic;

namespace CommonClasses
{
    public class MyHashSet<T> : HashSet<T>, IDisposable
    {
        public MyHashSet()
        {
        }

        public MyHashSet(IEnumerable<T> Items) : base(Items)
        {
        }

        public MyHashSet(params T[] Items) : base(Items)
        {
        }

        public bool TryAdd(T Item)
        {
            // Returns false when the item is already present.
            return Add(Item);
        }

        public void AddRange(IEnumerable<T> Items)
        {
            UnionWith(Items);
        }

        public void AddRange(params T[] Items)
        {
            UnionWith(Items);
        }

        public void TryAddRange(IEnumerable<T> Items)
        {
            UnionWith(Items);
        }

        public void TryAddRange(params T[] Items)
        {
            UnionWith(Items);
        }

        public bool TryRem(T Item)
        {
            // Returns false if the item was not in the set.
            return Remove(Item);
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
