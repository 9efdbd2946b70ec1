/*
 * List that can keep itself sorted: when p_Comparer is set, Add, Add with AllowDuplicate and
 * Modify place items by binary search. That search assumes the list is already in the comparer's
 * order. Dispose only clears the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonClasses
{
    public class MyList<T> : List<T>, IDisposable
    {
        public IComparer<T> p_Comparer { get; set; }

        public MyList()
        {
        }

        public MyList(IComparer<T> Comparer)
        {
            p_Comparer = Comparer;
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

        public MyList<T> Add2(Action<MyList<T>> Fill)
        {
            Fill(this);
            return this;
        }

        public void SortExt(IComparer<T> Comparer)
        {
            // OrderBy is a stable sort, unlike List.Sort, so equal items keep their order; ToArray
            // materialises the result before Clear empties the source it reads from.
            var sorted = this.OrderBy(x => x, Comparer).ToArray();
            Clear();
            AddRange(sorted);
        }

        public new MyList<T> FindAll(Predicate<T> Match)
        {
            return new MyList<T>(base.FindAll(Match));
        }

        public T TryGetOrDefault(int Index)
        {
            return Index >= 0 && Index < Count ? this[Index] : default(T);
        }

        public bool TryRemove(Predicate<T> Match)
        {
            int i = FindIndex(Match);
            if (i < 0) return false;
            RemoveAt(i);
            return true;
        }

        public bool RemoveFirst(Predicate<T> Match)
        {
            return TryRemove(Match);
        }

        public void Move(int From, int To)
        {
            T item = this[From];
            RemoveAt(From);
            // To is a position in the list before removal; when it lies after From, the removal
            // has shifted it left by one. E.g. [a,b,c,d] with Move(0,2) gives [b,a,c,d], putting a
            // before c.
            Insert(To > From ? To - 1 : To, item);
        }

        public void Move(T Item, int To)
        {
            int From = IndexOf(Item);
            if (From >= 0) Move(From, To);
        }

        /// <summary>
        /// Hides List.Add, so calls through a List&lt;T&gt; reference bypass the sorted insert.
        /// </summary>
        public new int Add(T Item)
        {
            if (p_Comparer == null)
            {
                base.Add(Item);
                return Count - 1;
            }
            int i = BinarySearch(Item, p_Comparer);
            // A negative result is the complement of the insertion point; e.g. adding 4 to [1,3,5]
            // gives ~2, so 4 goes to index 2.
            if (i < 0) i = ~i;
            Insert(i, Item);
            return i;
        }

        public int Add(T Item, bool AllowDuplicate)
        {
            if (!AllowDuplicate)
            {
                // Without a comparer, duplicates are found by Equals; with one, by the comparer.
                // An existing match's index is returned instead of adding.
                int i = p_Comparer == null ? IndexOf(Item) : BinarySearch(Item, p_Comparer);
                if (i >= 0) return i;
            }
            return Add(Item);
        }

        public bool BinarySearchExt(T Item, out int Index)
        {
            Index = BinarySearch(Item, p_Comparer);
            if (Index >= 0) return true;
            Index = ~Index;
            return false;
        }

        public int Modify(int Index, T Item)
        {
            if (p_Comparer == null)
            {
                this[Index] = Item;
                return Index;
            }
            RemoveAt(Index);
            // Removing and re-adding keeps the sorted order, so the returned index may differ from
            // Index.
            return Add(Item);
        }

        public IEnumerable<(T Item, int Index)> WithIndex()
        {
            return this.Select((x, i) => (x, i));
        }

        public static MyList<T> SaveDispose(MyList<T> List)
        {
            List?.Dispose();
            return null;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
