using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonClasses
{
    public class MyList<T> : List<T>, IDisposable
    {
        public MyList()
        {
        }

        public MyList(IEnumerable<T> Items) : base(Items ?? Enumerable.Empty<T>())
        {
        }

        public MyList(params T[] Items) : base(Items ?? new T[0])
        {
        }

        public MyList(params IEnumerable<T>[] Lists)
        {
            foreach (var list in Lists)
            {
                if (list != null) AddRange(list);
            }
        }

        public bool TryRemove(Predicate<T> Match)
        {
            int i = FindIndex(Match);
            if (i < 0) return false;
            RemoveAt(i);
            return true;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
