/*
 * Dictionary with non-throwing add, update and remove helpers plus list-returning queries. Dispose
 * only clears the entries, so a using block empties the dictionary on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonClasses
{
    public class MyDictionary<K, V> : Dictionary<K, V>, IDisposable
    {
        public MyDictionary()
        {
        }

        public MyDictionary(IEqualityComparer<K> Comparer) : base(Comparer)
        {
        }

        public MyDictionary(IDictionary<K, V> Dict) : base(Dict)
        {
        }

        /// <summary>
        /// A duplicate key among Pairs makes Add throw ArgumentException.
        /// </summary>
        public MyDictionary(params KeyValuePair<K, V>[] Pairs)
        {
            foreach (var pair in Pairs) Add(pair.Key, pair.Value);
        }

        /// <summary>
        /// Each read builds a new list holding the values in enumeration order.
        /// </summary>
        public MyList<V> p_List => new MyList<V>(Values);

        public bool TryAdd(K Key, V Value)
        {
            if (ContainsKey(Key)) return false;
            Add(Key, Value);
            return true;
        }

        public void TryAddRange(IEnumerable<V> Items, Func<V, K> KeyOf)
        {
            // Items whose key already exists are skipped, so the first item per key wins; e.g.
            // keys a, b, a keep the first a.
            foreach (var item in Items) TryAdd(KeyOf(item), item);
        }

        public bool TryUpdate(K Key, V Value)
        {
            if (!ContainsKey(Key)) return false;
            this[Key] = Value;
            return true;
        }

        public void TryUpdateOrAdd(K Key, V Value)
        {
            this[Key] = Value;
        }

        public bool TryRemove(K Key)
        {
            return Remove(Key);
        }

        public bool TryRemove(K Key, out V Value)
        {
            // Returns false when the key is missing, leaving Value at default; on success Value
            // holds the removed entry.
            return TryGetValue(Key, out Value) && Remove(Key);
        }

        public V TryGetOrDefault(K Key)
        {
            return TryGetValue(Key, out V v) ? v : default(V);
        }

        public bool HasKeyAndValue(K Key, Func<V, bool> Match)
        {
            return TryGetValue(Key, out V v) && Match(v);
        }

        public MyList<K> GetKeys(Func<K, bool> Match)
        {
            return new MyList<K>(Keys.Where(Match));
        }

        /// <summary>
        /// OfType passes only values of type T, so null values and values of other types are
        /// dropped before Match runs.
        /// </summary>
        public MyList<T> GetValues<T>(Predicate<T> Match)
        {
            return new MyList<T>(Values.OfType<T>().Where(x => Match(x)));
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
