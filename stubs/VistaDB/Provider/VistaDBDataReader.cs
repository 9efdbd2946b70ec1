// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using Mono.Data.Sqlite;

namespace VistaDB.Provider
{
    public class VistaDBDataReader : IDisposable
    {
        private readonly SqliteCommand m_Command;
        private readonly SqliteDataReader m_Reader;

        internal VistaDBDataReader(SqliteCommand Command, SqliteDataReader Reader)
        {
            m_Command = Command;
            m_Reader = Reader;
        }

        public int FieldCount
        {
            get { return m_Reader.FieldCount; }
        }

        public bool Read()
        {
            try
            {
                return m_Reader.Read();
            }
            catch (SqliteException ex)
            {
                throw SqliteFile.Error(ex);
            }
        }

        public int GetValues(object[] Values)
        {
            int count = Math.Min(Values.Length, m_Reader.FieldCount);
            for (int i = 0; i < count; i++)
            {
                Values[i] = GetValue(m_Reader, i);
            }
            return count;
        }

        /// <summary>
        /// Column value as VistaDB returns it; @@IDENTITY comes as decimal
        /// </summary>
        internal static object GetValue(SqliteDataReader Reader, int Ordinal)
        {
            object value = Reader.GetValue(Ordinal);
            if (Reader.GetName(Ordinal) == "@@IDENTITY" && !(value is DBNull))
                return Convert.ToDecimal(value);

            return SqliteFile.FromDb(value, Reader.GetDataTypeName(Ordinal));
        }

        public void Dispose()
        {
            m_Reader.Dispose();
            m_Command.Dispose();
        }
    }
}
