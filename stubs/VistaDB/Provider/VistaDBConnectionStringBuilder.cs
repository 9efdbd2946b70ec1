// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using System.Data.Common;

namespace VistaDB.Provider
{
    public class VistaDBConnectionStringBuilder
    {
        private readonly DbConnectionStringBuilder m_Builder = new DbConnectionStringBuilder();

        public string ConnectionString
        {
            get { return m_Builder.ConnectionString; }
            set { m_Builder.ConnectionString = value; }
        }

        public string DataSource
        {
            get { return m_Builder.TryGetValue("Data Source", out object value) ? Convert.ToString(value) : string.Empty; }
            set { m_Builder["Data Source"] = value; }
        }

        public VistaDBDatabaseOpenMode OpenMode
        {
            get
            {
                return m_Builder.TryGetValue("Open Mode", out object value)
                    ? (VistaDBDatabaseOpenMode)Enum.Parse(typeof(VistaDBDatabaseOpenMode), Convert.ToString(value), true)
                    : VistaDBDatabaseOpenMode.ExclusiveReadWrite;
            }
            set { m_Builder["Open Mode"] = value.ToString(); }
        }

        public bool Pooling
        {
            get { return m_Builder.TryGetValue("Pooling", out object value) && Convert.ToBoolean(value); }
            set { m_Builder["Pooling"] = value; }
        }

        public int MinPoolSize
        {
            get { return m_Builder.TryGetValue("Min Pool Size", out object value) ? Convert.ToInt32(value) : 0; }
            set { m_Builder["Min Pool Size"] = value; }
        }

        public int MaxPoolSize
        {
            get { return m_Builder.TryGetValue("Max Pool Size", out object value) ? Convert.ToInt32(value) : 0; }
            set { m_Builder["Max Pool Size"] = value; }
        }
    }
}
