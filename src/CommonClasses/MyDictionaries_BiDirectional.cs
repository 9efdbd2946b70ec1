/*
 * Two dictionary helpers that keep a pair of lookups in step. MyDuplicateValuesDictionary maps
 * each key to one shared value and, in the other direction, each shared value to the list of key
 * items that use it. MyDictionary_BiDirectional keeps an A-to-B and a B-to-A dictionary, and looks
 * up in either direction, returning a configurable default on a miss. In both classes the two
 * inner collections are changed only together, so they stay consistent as long as callers go
 * through these methods.
 */
using System.Collections.Generic;

namespace CommonClasses
{
    #region [ MyDuplicateValuesDictionary<K, U, KI> ]

    /// <summary>
    /// Many keys may share one value U; each group of keys sharing a U is kept as a list of KI
    /// items, found again by their p_Key.
    /// </summary>
    public class MyDuplicateValuesDictionary<K, U, KI> : System.IDisposable
        where KI : IMyKeyItem<K>
    {
        /// <summary>
        /// Forward index: each key has exactly one U.
        /// </summary>
        private Dictionary<K, U> m_Dict_Key2Unique = new Dictionary<K, U>();
        /// <summary>
        /// Reverse index: each U lists every key item added under it; a U is present only while its
        /// list is non-empty.
        /// </summary>
        private Dictionary<U, MyList<KI>> m_Dict_Unique2KeyItemList = new Dictionary<U, MyList<KI>>();

        /// <summary>
        /// A key already present is ignored, so neither its U nor its item changes; use TryUpd to
        /// replace. A new U gets its list on first use.
        /// </summary>
        public void TryAdd(K k, U u, KI v)
        {
            if (!m_Dict_Key2Unique.ContainsKey(k))
            {
                m_Dict_Key2Unique.Add(k, u);
                MyList<KI> ki;
                if (!m_Dict_Unique2KeyItemList.TryGetValue(u, out ki))
                {
                    ki = new MyList<KI>();
                    m_Dict_Unique2KeyItemList.Add(u, ki);
                }
                ki.Add(v);
            }
        }
        /// <summary>
        /// Unknown keys are ignored. The forward entry gives the U whose list must be searched, so
        /// the forward entry is read before it is removed.
        /// </summary>
        public void TryRem(K k)
        {
            U u;
            if (m_Dict_Key2Unique.TryGetValue(k, out u))
            {
                m_Dict_Key2Unique.Remove(k);
                // Drops the items whose p_Key equals k from that group, so the item's key must
                // match the key it was added under.
                m_Dict_Unique2KeyItemList[u].TryRemove(x => x.p_Key.Equals(k));
                // Removing the emptied group keeps TryGetKeyItemList and TryGetKeyItemCount
                // reporting false for values no key uses.
                if (m_Dict_Unique2KeyItemList[u].Count == 0)
                {
                    m_Dict_Unique2KeyItemList.Remove(u);
                }
            }
        }
        /// <summary>
        /// Remove-then-add lets a key move to a different U; for example, a key under U=1 updated
        /// to U=2 leaves group 1 and joins group 2.
        /// </summary>
        public void TryUpd(K k, U u, KI v)
        {
            TryRem(k);
            TryAdd(k, u, v);
        }
        public bool TryGetValue(K k, out U u)
        {
            return m_Dict_Key2Unique.TryGetValue(k, out u);
        }
        /// <summary>
        /// Returns the stored list itself, so changes made to it by the caller bypass the forward
        /// index.
        /// </summary>
        public bool TryGetKeyItemList(U u, out MyList<KI> List)
        {
            if (m_Dict_Unique2KeyItemList.TryGetValue(u, out List))
            {
                return true;
            }
            List = null;
            return false;
        }
        public bool TryGetKeyItemCount(U u, out int Count)
        {
            MyList<KI> List;
            if (m_Dict_Unique2KeyItemList.TryGetValue(u, out List))
            {
                Count = List.Count;
                return true;
            }
            Count = 0;
            return false;
        }
        /// <summary>
        /// Both fields are set to null, so the instance cannot be used after Dispose.
        /// </summary>
        public void Dispose()
        {
            m_Dict_Key2Unique.Clear();
            m_Dict_Key2Unique = null;
            foreach (var from in m_Dict_Unique2KeyItemList.Values)
            {
                from.Clear();
            }
            m_Dict_Unique2KeyItemList.Clear();
            m_Dict_Unique2KeyItemList = null;
        }
    }
    #endregion
    #region [ MyDictionary_BiDirectional ]
    /// <summary>
    /// Holds a one-to-one relation: each Add writes the pair into both directions, so a lookup from
    /// either side finds the other.
    /// </summary>
    public class MyDictionary_BiDirectional<A, B> : System.IDisposable
    {
        /// <summary>
        /// Returned by the lookup methods when a key is missing; it is default(A) unless the
        /// (DefaultA, DefaultB) constructor supplied another value.
        /// </summary>
        private A m_DefaultA;
        private B m_DefaultB;
        private MyDictionary<A, B> m_Dict_A2B = new MyDictionary<A, B>();
        private MyDictionary<B, A> m_Dict_B2A = new MyDictionary<B, A>();

        public MyDictionary_BiDirectional()
        {
            m_DefaultA = default(A);
            m_DefaultB = default(B);
        }
        /// <summary>
        /// The defaults stay at default(A) and default(B) for the constructors that take pairs.
        /// </summary>
        public MyDictionary_BiDirectional(IEnumerable<KeyValuePair<A, B>> KeyValue)
        {
            AddRange(KeyValue);
        }
        /// <summary>
        /// Starts empty; only the miss values are set.
        /// </summary>
        public MyDictionary_BiDirectional(A DefaultA, B DefaultB)
        {
            m_DefaultA = DefaultA;
            m_DefaultB = DefaultB;
        }
        public MyDictionary_BiDirectional(params KeyValuePair<A, B>[] KeyValue)
        {
            AddRange(KeyValue);
        }
        public void AddRange(IEnumerable<KeyValuePair<A, B>> KeyValue)
        {
            foreach (var kv in KeyValue)
            {
                Add(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Writes A-to-B first and then B-to-A, so a and b each have to be unused on their side to
        /// keep the two maps mirrored.
        /// </summary>
        public void Add(A a, B b)
        {
            m_Dict_A2B.Add(a, b);
            m_Dict_B2A.Add(b, a);
        }
        public MyList<KeyValuePair<A, B>> GetKeyValuePairsAB()
        {
            return new MyList<KeyValuePair<A, B>>(m_Dict_A2B);
        }
        public MyList<KeyValuePair<B, A>> GetKeyValuePairsBA()
        {
            return new MyList<KeyValuePair<B, A>>(m_Dict_B2A);
        }
        /// <summary>
        /// Counted from the A side; it matches the B side while every pair has gone through Add.
        /// </summary>
        public int Count { get { return m_Dict_A2B.Count; } }
        public bool TryGetValueA(B b, out A a)
        {
            if (m_Dict_B2A.TryGetValue(b, out a))
            {
                return true;
            }
            // On a miss the out value is the configured default rather than default(A), so callers
            // should rely on the return value.
            a = m_DefaultA;
            return false;
        }
        public bool TryGetValueB(A a, out B b)
        {
            if (m_Dict_A2B.TryGetValue(a, out b))
            {
                return true;
            }
            b = m_DefaultB;
            return false;
        }

        public A GetValueA(B b)
        {
            A a;
            if (m_Dict_B2A.TryGetValue(b, out a))
            {
                return a;
            }
            return m_DefaultA;
        }
        public B GetValueB(A a)
        {
            B b;
            if (m_Dict_A2B.TryGetValue(a, out b))
            {
                return b;
            }
            return m_DefaultB;
        }
        /// <summary>
        /// Clears both maps and sets them to null; the instance must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            m_Dict_A2B.Clear();
            m_Dict_A2B = null;
            m_Dict_B2A.Clear();
            m_Dict_B2A = null;
        }
    }

    #endregion
}
