// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
namespace VistaDB.DDA
{
    internal class VistaDBValue : IVistaDBValue
    {
        private readonly object[] m_Values;
        private readonly int m_Index;

        public VistaDBValue(object[] Values, int Index)
        {
            m_Values = Values;
            m_Index = Index;
        }

        public object Value
        {
            get { return m_Values[m_Index]; }
            set { m_Values[m_Index] = value; }
        }
    }
}
