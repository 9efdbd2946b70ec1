/*
 * Delegate shape and abstract base for comparers usable wherever an IComparer is expected.
 */
using System.Collections.Generic;

namespace CommonClasses
{
    public delegate int ComparerDelegate<T>(T A, T B);

    public abstract class MyComparer<T> : IComparer<T>
    {
        public abstract int Compare(T A, T B);
    }
}
