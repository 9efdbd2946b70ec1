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

        public MyList<V> p_List => new MyList<V>(Values);

        public bool TryAdd(K Key, V Value)
        {
            if (ContainsKey(Key)) return false;
            Add(Key, Value);
            return true;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
