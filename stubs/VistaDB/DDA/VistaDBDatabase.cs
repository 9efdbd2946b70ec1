// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using Mono.Data.Sqlite;

namespace VistaDB.DDA
{
    /// <summary>
    /// One SQLite connection in the open mode; what the tables write is one transaction, committed when the database is disposed
    /// </summary>
    internal class VistaDBDatabase : IVistaDBDatabase
    {
        internal readonly SqliteConnection m_Sqlite;
        private SqliteTransaction m_Transaction;

        public VistaDBDatabase(string FileName, VistaDBDatabaseOpenMode Mode)
        {
            m_Sqlite = SqliteFile.Open(FileName, Mode);
        }

        public bool IsDatabaseCurrentFormatVersion
        {
            get { return Convert.ToInt64(SqliteFile.Scalar(m_Sqlite, "PRAGMA user_version")) == SqliteFile.FormatVersion; }
        }

        public IVistaDBTable OpenTable(string Name, bool Exclusive, bool ReadOnly)
        {
            return new VistaDBTable(this, Name, ReadOnly);
        }

        /// <summary>
        /// Returns a new empty schema whatever the name; VistaDB returns the named table's existing
        /// schema.
        /// </summary>
        public IVistaDBTableSchema TableSchema(string Name)
        {
            return new VistaDBTableSchema();
        }

        public void AlterTable(string Name, IVistaDBTableSchema Schema)
        {
            try
            {
                BeginWrite();
                foreach (var column in ((VistaDBTableSchema)Schema).m_NewColumns)
                {
                    string statement = "ALTER TABLE " + SqlTranslator.Quote(Name) + " ADD " + SqlTranslator.Quote(column.Key) + " " + column.Value;
                    foreach (string sql in SqlTranslator.Translate(m_Sqlite, statement))
                    {
                        SqliteFile.Execute(m_Sqlite, sql);
                    }
                }
            }
            catch (SqliteException ex)
            {
                throw SqliteFile.Error(ex);
            }
        }

        internal void BeginWrite()
        {
            if (m_Transaction == null)
                m_Transaction = m_Sqlite.BeginTransaction();
        }

        public void Dispose()
        {
            try
            {
                m_Transaction?.Commit();
            }
            catch (SqliteException ex)
            {
                throw SqliteFile.Error(ex);
            }
            finally
            {
                m_Transaction = null;
                m_Sqlite.Dispose();
            }
        }
    }
}
