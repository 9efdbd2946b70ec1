// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using System.Collections.Generic;
using System.Text;
using Mono.Data.Sqlite;
using VistaDB.Diagnostic;

namespace VistaDB.DDA
{
    /// <summary>
    /// Cursor over the rows of a table in rowid order. First() reads the rows; CurrentRow hands out copies,
    /// which are written back by assigning CurrentRow (or PutInt32) and Post()
    /// </summary>
    internal class VistaDBTable : IVistaDBTable
    {
        private readonly VistaDBDatabase m_Db;
        private readonly string m_Name;
        private readonly bool m_ReadOnly;

        private readonly List<string> m_ColNames = new List<string>();
        private readonly List<string> m_ColTypes = new List<string>();
        private readonly List<int> m_ColWrite = new List<int>(); // neither identity nor timestamp

        private readonly List<long> m_RowIds = new List<long>();
        private readonly List<object[]> m_Rows = new List<object[]>();
        private readonly Dictionary<long, int> m_RowPos = new Dictionary<long, int>();

        private int m_Pos;
        private object[] m_Edit;
        private bool m_Inserting;

        public VistaDBTable(VistaDBDatabase Db, string Name, bool ReadOnly)
        {
            m_Db = Db;
            m_Name = SqlTranslator.Quote(Name);
            m_ReadOnly = ReadOnly;

            using (var cmd = new SqliteCommand("SELECT * FROM " + m_Name + " LIMIT 0", m_Db.m_Sqlite))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string type = reader.GetDataTypeName(i);
                    m_ColNames.Add(reader.GetName(i));
                    m_ColTypes.Add(type);
                    if (!type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)
                        && !type.Equals(SqlTranslator.TypePrefix + "Timestamp", StringComparison.OrdinalIgnoreCase))
                    {
                        m_ColWrite.Add(i);
                    }
                }
            }
        }

        public long RowCount
        {
            get { return Convert.ToInt64(SqliteFile.Scalar(m_Db.m_Sqlite, "SELECT COUNT(*) FROM " + m_Name)); }
        }

        public bool EndOfTable
        {
            get { return m_Pos >= m_Rows.Count; }
        }

        public IVistaDBRow CurrentRow
        {
            get { return m_Edit != null ? new VistaDBRow(m_Edit, 0) : new VistaDBRow(Current(), m_RowIds[m_Pos]); }
            set { m_Edit = (object[])((VistaDBRow)value).m_Values.Clone(); }
        }

        public IVistaDBRow CurrentKey
        {
            get { return new VistaDBRow(Current(), m_RowIds[m_Pos]); }
            set
            {
                m_Pos = m_RowPos.TryGetValue(((VistaDBRow)value).m_RowId, out int pos) ? pos : m_Rows.Count;
                m_Edit = null;
                m_Inserting = false;
            }
        }

        public void First()
        {
            m_RowIds.Clear();
            m_Rows.Clear();
            m_RowPos.Clear();
            using (var cmd = new SqliteCommand("SELECT rowid, * FROM " + m_Name + " ORDER BY rowid", m_Db.m_Sqlite))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    Add(reader);
                }
            }
            m_Pos = 0;
            m_Edit = null;
            m_Inserting = false;
        }

        public void Next()
        {
            m_Pos++;
            m_Edit = null;
            m_Inserting = false;
        }

        public void Insert()
        {
            m_Edit = new object[m_ColNames.Count];
            m_Inserting = true;
        }

        public void PutInt32(string ColumnName, int Value)
        {
            int index = m_ColNames.FindIndex(x => x.Equals(ColumnName, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new ArgumentException("No column " + ColumnName + " in " + m_Name);

            if (m_Edit == null)
                m_Edit = (object[])Current().Clone();
            m_Edit[index] = Value;
        }

        /// <summary>
        /// Writes the inserted or edited row, then reads it back (identity and row version)
        /// </summary>
        public void Post()
        {
            if (m_ReadOnly)
                throw new VistaDBException(SqliteFile.Err_ReadOnly, "Table " + m_Name + " is open read-only", null);

            object[] values = m_Edit ?? (m_Inserting ? new object[m_ColNames.Count] : Current());
            try
            {
                m_Db.BeginWrite();
                long rowId;
                using (var cmd = new SqliteCommand(string.Empty, m_Db.m_Sqlite))
                {
                    var sb = new StringBuilder();
                    foreach (int i in m_ColWrite)
                    {
                        string param = "@p" + i;
                        cmd.Parameters.AddWithValue(param, SqliteFile.ToDb(values[i]));
                        if (sb.Length > 0)
                            sb.Append(", ");
                        sb.Append(m_Inserting ? param : SqlTranslator.Quote(m_ColNames[i]) + " = " + param);
                    }

                    if (m_Inserting)
                    {
                        var cols = new StringBuilder();
                        foreach (int i in m_ColWrite)
                        {
                            if (cols.Length > 0)
                                cols.Append(", ");
                            cols.Append(SqlTranslator.Quote(m_ColNames[i]));
                        }
                        cmd.CommandText = m_ColWrite.Count == 0
                            ? "INSERT INTO " + m_Name + " DEFAULT VALUES"
                            : "INSERT INTO " + m_Name + " (" + cols + ") VALUES (" + sb + ")";
                        cmd.ExecuteNonQuery();
                        rowId = Convert.ToInt64(SqliteFile.Scalar(m_Db.m_Sqlite, "SELECT last_insert_rowid()"));
                    }
                    else
                    {
                        rowId = m_RowIds[m_Pos];
                        if (m_ColWrite.Count > 0)
                        {
                            cmd.CommandText = "UPDATE " + m_Name + " SET " + sb + " WHERE rowid = @rowid";
                            cmd.Parameters.AddWithValue("@rowid", rowId);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                using (var cmd = new SqliteCommand("SELECT rowid, * FROM " + m_Name + " WHERE rowid = @rowid", m_Db.m_Sqlite))
                {
                    cmd.Parameters.AddWithValue("@rowid", rowId);
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                        m_Pos = Add(reader);
                    }
                }
            }
            catch (SqliteException ex)
            {
                throw SqliteFile.Error(ex);
            }
            m_Edit = null;
            m_Inserting = false;
        }

        /// <summary>
        /// Takes the reader's row (rowid, columns...) into the cursor's rows, replacing the row of the same rowid
        /// </summary>
        private int Add(SqliteDataReader Reader)
        {
            long rowId = Convert.ToInt64(Reader.GetValue(0));
            var values = new object[m_ColNames.Count];
            for (int i = 0; i < values.Length; i++)
            {
                object value = SqliteFile.FromDb(Reader.GetValue(i + 1), m_ColTypes[i]);
                values[i] = value is DBNull ? null : value;
            }

            if (m_RowPos.TryGetValue(rowId, out int pos))
            {
                m_Rows[pos] = values;
            }
            else
            {
                pos = m_Rows.Count;
                m_Rows.Add(values);
                m_RowIds.Add(rowId);
                m_RowPos.Add(rowId, pos);
            }
            return pos;
        }

        private object[] Current()
        {
            if (EndOfTable)
                throw new InvalidOperationException("No current row in " + m_Name);
            return m_Rows[m_Pos];
        }

        /// <summary>
        /// Does nothing in this stub; disposing a VistaDB table closes it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
