// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System.Collections.Generic;

namespace VistaDB.DDA
{
    /// <summary>
    /// Columns to add to a table by AlterTable
    /// </summary>
    internal class VistaDBTableSchema : IVistaDBTableSchema
    {
        internal readonly List<KeyValuePair<string, VistaDBType>> m_NewColumns = new List<KeyValuePair<string, VistaDBType>>();

        public void AddColumn(string Name, VistaDBType Type)
        {
            m_NewColumns.Add(new KeyValuePair<string, VistaDBType>(Name, Type));
        }

        public void Dispose()
        {
        }
    }
}
