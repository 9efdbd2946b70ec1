// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using System.Collections.Generic;

namespace VistaDB.Provider
{
    public class VistaDBParameterCollection
    {
        internal readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Clear()
        {
            m_Values.Clear();
        }

        /// <summary>
        /// Returns nothing, whereas ADO.NET parameter collections return the added parameter.
        /// </summary>
        public void AddWithValue(string ParameterName, object Value)
        {
            m_Values.Add(ParameterName, Value);
        }
    }
}
