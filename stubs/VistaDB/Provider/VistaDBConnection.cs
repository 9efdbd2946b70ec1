// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using Mono.Data.Sqlite;

namespace VistaDB.Provider
{
    public class VistaDBConnection : IDisposable
    {
        private readonly VistaDBConnectionStringBuilder m_Builder;

        internal SqliteConnection m_Sqlite;

        public VistaDBConnection()
            : this(string.Empty)
        {
        }

        public VistaDBConnection(string ConnectionString)
        {
            m_Builder = new VistaDBConnectionStringBuilder { ConnectionString = ConnectionString };
        }

        public VistaDBDatabaseOpenMode OpenMode
        {
            get { return m_Builder.OpenMode; }
        }

        public void Open()
        {
            if (m_Sqlite != null)
                throw new InvalidOperationException("The connection is already open");

            m_Sqlite = SqliteFile.Open(m_Builder.DataSource, m_Builder.OpenMode);
        }

        /// <summary>
        /// CREATE DATABASE: creates the file and, if this connection is not open, opens it there exclusively
        /// </summary>
        internal void CreateDatabase(string FileName, int PageSizeKB, bool CaseSensitive)
        {
            SqliteFile.Create(FileName, PageSizeKB, CaseSensitive);
            if (m_Sqlite == null)
            {
                m_Builder.DataSource = FileName;
                m_Builder.OpenMode = VistaDBDatabaseOpenMode.ExclusiveReadWrite;
                Open();
            }
        }

        public void Dispose()
        {
            m_Sqlite?.Dispose();
            m_Sqlite = null;
        }

        /// <summary>
        /// Connections are not pooled: each holds its SQLite connection only while it is open, so there is nothing to clear
        /// </summary>
        public static void ClearAllPools()
        {
        }

        /// <summary>
        /// Compacts the file (VACUUM) and brings it to the current format version
        /// </summary>
        public static void PackDatabase(string FileName)
        {
            using (SqliteConnection conn = SqliteFile.Open(FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite))
            {
                try
                {
                    SqliteFile.Execute(conn, "VACUUM");
                    SqliteFile.Execute(conn, "PRAGMA user_version = " + SqliteFile.FormatVersion);
                }
                catch (SqliteException ex)
                {
                    throw SqliteFile.Error(ex);
                }
            }
        }
    }
}
