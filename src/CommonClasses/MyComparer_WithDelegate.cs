/*
 * Adapts a comparison delegate to the MyComparer base so a lambda can serve as an IComparer;
 * Compare simply forwards both arguments to it.
 */
namespace CommonClasses
{
    public class MyComparer_WithDelegate<T> : MyComparer<T>
    {
        private ComparerDelegate<T> m_Delegate;

        public MyComparer_WithDelegate(ComparerDelegate<T> Delegate)
        {
            m_Delegate = Delegate;
        }

        public override int Compare(T A, T B)
        {
            return m_Delegate(A, B);
        }
    }
}
