// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
namespace VistaDB.DDA
{
    /// <summary>
    /// Copy of a table row (and its rowid, which is the key of CurrentKey)
    /// </summary>
    internal class VistaDBRow : IVistaDBRow
    {
        internal readonly object[] m_Values;
        internal readonly long m_RowId;

        public VistaDBRow(object[] Values, long RowId)
        {
            m_Values = (object[])Values.Clone();
            m_RowId = RowId;
        }

        public IVistaDBValue this[int ColumnIndex]
        {
            get { return new VistaDBValue(m_Values, ColumnIndex); }
        }
    }
}
