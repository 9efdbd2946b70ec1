using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonClasses
{
    public class MySortedDictionary<K, V> : SortedDictionary<K, V>, IDisposable
    {
        private IComparer<V> m_ValueComparer;

        public MySortedDictionary()
        {
        }

        public MySortedDictionary(IComparer<V> ValueComparer)
        {
            m_ValueComparer = ValueComparer;
        }

        public MyList<V> p_List
        {
            get
            {
                var list = new MyList<V>(Values);
                if (m_ValueComparer != null) list.Sort(m_ValueComparer);
                return list;
            }
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
