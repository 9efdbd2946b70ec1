// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace VistaDB.Provider
{
    public class VistaDBCommand : IDisposable
    {
        private static readonly Regex m_ParamName = new Regex(@"@\w+");

        public VistaDBCommand()
        {
            Parameters = new VistaDBParameterCollection();
        }

        public VistaDBCommand(string CommandText, VistaDBConnection Connection)
            : this()
        {
            this.CommandText = CommandText;
            this.Connection = Connection;
        }

        public string CommandText { get; set; }

        public VistaDBConnection Connection { get; set; }

        public VistaDBParameterCollection Parameters { get; }

        public int ExecuteNonQuery()
        {
            Run(false, out int rows);
            return rows;
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand cmd = Run(true, out _))
            {
                if (cmd == null)
                    return null;

                try
                {
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        return reader.Read() ? VistaDBDataReader.GetValue(reader, 0) : null;
                    }
                }
                catch (SqliteException ex)
                {
                    throw SqliteFile.Error(ex);
                }
            }
        }

        public VistaDBDataReader ExecuteReader()
        {
            SqliteCommand cmd = Run(true, out _);
            // Null when the last statement was CREATE DATABASE, which runs no SQLite command,
            // whereas an ADO.NET ExecuteReader gives a reader or throws.
            if (cmd == null)
                return null;

            try
            {
                return new VistaDBDataReader(cmd, cmd.ExecuteReader());
            }
            catch (SqliteException ex)
            {
                cmd.Dispose();
                throw SqliteFile.Error(ex);
            }
        }

        /// <summary>
        /// Translates the statements of CommandText and executes them; with KeepLast the last one is returned unexecuted
        /// </summary>
        private SqliteCommand Run(bool KeepLast, out int Rows)
        {
            if (Connection == null)
                throw new InvalidOperationException("The command has no connection");

            Rows = 0;
            List<string> statements = SqlTranslator.Split(CommandText);
            try
            {
                for (int i = 0; i < statements.Count; i++)
                {
                    if (SqlTranslator.IsCreateDatabase(statements[i], out string fileName, out int pageSizeKB, out bool caseSensitive))
                    {
                        Connection.CreateDatabase(fileName, pageSizeKB, caseSensitive);
                        continue;
                    }

                    if (Connection.m_Sqlite == null)
                        throw new InvalidOperationException("The connection is not open");

                    List<string> sqls = SqlTranslator.Translate(Connection.m_Sqlite, statements[i]);
                    for (int j = 0; j < sqls.Count; j++)
                    {
                        SqliteCommand cmd = NewCommand(sqls[j]);
                        if (KeepLast && i == statements.Count - 1 && j == sqls.Count - 1)
                            return cmd;

                        using (cmd)
                        {
                            int n = cmd.ExecuteNonQuery();
                            if (n > 0)
                                Rows += n;
                        }
                    }
                }
                return null;
            }
            catch (SqliteException ex)
            {
                throw SqliteFile.Error(ex);
            }
        }

        private SqliteCommand NewCommand(string Sql)
        {
            var cmd = new SqliteCommand(Sql, Connection.m_Sqlite);
            foreach (Match m in m_ParamName.Matches(Sql))
            {
                if (!cmd.Parameters.Contains(m.Value) && Parameters.m_Values.TryGetValue(m.Value, out object value))
                    cmd.Parameters.AddWithValue(m.Value, SqliteFile.ToDb(value));
            }
            return cmd;
        }

        public void Dispose()
        {
        }
    }
}
