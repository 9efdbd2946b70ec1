// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;
using VistaDB.Diagnostic;

namespace VistaDB
{
    /// <summary>
    /// The SQLite file behind a database: create, open in a VistaDB open mode, errors and values
    /// </summary>
    internal static class SqliteFile
    {
        public const int FormatVersion = 1;
        public const string MetaTable = "__VistaDB";

        public const int Err_FileFormat = 51;
        public const int Err_FileNotFound = 100;
        public const int Err_FileLocked = 101;
        public const int Err_ReadOnly = 108;
        public const int Err_OpenDatabase = 117;

        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        private const int LockTimeout = 5; // seconds that a locked file is waited for

        public static bool IsReadOnly(VistaDBDatabaseOpenMode Mode)
        {
            switch (Mode)
            {
                case VistaDBDatabaseOpenMode.ExclusiveReadOnly:
                case VistaDBDatabaseOpenMode.SharedReadOnly:
                case VistaDBDatabaseOpenMode.SingleProcessReadOnly:
                case VistaDBDatabaseOpenMode.MultiProcessReadOnly:
                    return true;

                default:
                    return false;
            }
        }

        private static string ConnectionString(string FileName, bool ReadOnly, bool FailIfMissing)
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = FileName,
                ReadOnly = ReadOnly,
                FailIfMissing = FailIfMissing,
                DefaultTimeout = LockTimeout,
                Pooling = false
            };
            return builder.ConnectionString;
        }

        /// <summary>
        /// CREATE DATABASE: a new SQLite file with the table that holds row version and case sensitivity
        /// </summary>
        public static void Create(string FileName, int PageSizeKB, bool CaseSensitive)
        {
            if (File.Exists(FileName))
                throw new VistaDBException(Err_OpenDatabase, "Cannot create database " + FileName + ": the file already exists", null);

            // The file made here is an SQLite file with the __VistaDB table, not a file in
            // VistaDB's own format, so VistaDB itself cannot open it.
            try
            {
                using (var conn = new SqliteConnection(ConnectionString(FileName, false, false)))
                {
                    conn.Open();
                    Execute(conn, "PRAGMA page_size = " + (PageSizeKB * 1024).ToString(CultureInfo.InvariantCulture));
                    Execute(conn, "PRAGMA user_version = " + FormatVersion.ToString(CultureInfo.InvariantCulture));
                    Execute(conn, "CREATE TABLE " + MetaTable + " (RowVersion INTEGER NOT NULL, CaseSensitive INTEGER NOT NULL)");
                    Execute(conn, "INSERT INTO " + MetaTable + " (RowVersion, CaseSensitive) VALUES (0, " + (CaseSensitive ? "1" : "0") + ")");
                }
            }
            catch (Exception ex) when (ex is SqliteException || ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new VistaDBException(Err_OpenDatabase, "Cannot create database " + FileName + ": " + ex.Message, Cause(ex));
            }
        }

        /// <summary>
        /// Opens the file in the open mode: read-only modes open SQLite read-only, exclusive modes hold the file lock
        /// for the whole connection (exclusive read-write takes the write lock at once)
        /// </summary>
        public static SqliteConnection Open(string FileName, VistaDBDatabaseOpenMode Mode)
        {
            bool readOnly = IsReadOnly(Mode);
            SqliteConnection conn = null;
            try
            {
                if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
                    throw new VistaDBException(Err_FileNotFound, "File not found: " + FileName, null);

                if (!readOnly && !IsWritable(FileName))
                    throw new VistaDBException(Err_ReadOnly, "File is read-only: " + FileName, null);

                conn = new SqliteConnection(ConnectionString(FileName, readOnly, true));
                conn.Open();
                if (Mode == VistaDBDatabaseOpenMode.ExclusiveReadWrite || Mode == VistaDBDatabaseOpenMode.ExclusiveReadOnly)
                {
                    Execute(conn, "PRAGMA locking_mode = EXCLUSIVE");
                    if (!readOnly)
                    {
                        Execute(conn, "BEGIN EXCLUSIVE");
                        Execute(conn, "COMMIT");
                    }
                }
                Execute(conn, "PRAGMA recursive_triggers = ON");

                // The reverse also holds: a file in VistaDB's own format is not an SQLite file.
                // SQLite rejects it with NotADatabase before this check is reached, and it comes
                // out as error 117 with a cause of id 51. Only SQLite files that lack the
                // __VistaDB table reach the error 51 thrown here, which the catch below also wraps
                // as 117.
                if (Convert.ToInt64(Scalar(conn, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = '" + MetaTable + "'")) == 0)
                    throw new VistaDBException(Err_FileFormat, "File is no VistaDB database: " + FileName, null);

                return conn;
            }
            catch (Exception ex) when (ex is VistaDBException || ex is SqliteException || ex is IOException || ex is UnauthorizedAccessException)
            {
                conn?.Dispose();
                throw new VistaDBException(Err_OpenDatabase, "Cannot open database " + FileName + ": " + ex.Message, Cause(ex));
            }
        }

        private static bool IsWritable(string FileName)
        {
            if ((File.GetAttributes(FileName) & FileAttributes.ReadOnly) != 0)
                return false;

            try
            {
                using (new FileStream(FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public static int Execute(SqliteConnection Conn, string Sql)
        {
            using (var cmd = new SqliteCommand(Sql, Conn))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static object Scalar(SqliteConnection Conn, string Sql)
        {
            using (var cmd = new SqliteCommand(Sql, Conn))
            {
                return cmd.ExecuteScalar();
            }
        }

        #region errors

        /// <summary>
        /// VistaDB error id of an SQLite error, 0 if it has none
        /// </summary>
        public static int ErrorId(SqliteException Ex)
        {
            switch (Ex.ErrorCode)
            {
                case SQLiteErrorCode.ReadOnly:
                case SQLiteErrorCode.Perm:
                    return Err_ReadOnly;

                case SQLiteErrorCode.Busy:
                case SQLiteErrorCode.Locked:
                case SQLiteErrorCode.CantOpen:
                    return Err_FileLocked;

                case SQLiteErrorCode.NotADatabase:
                case SQLiteErrorCode.Corrupt:
                    return Err_FileFormat;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// SQLite errors with a VistaDB id become VistaDBException, others stay as they are
        /// </summary>
        public static Exception Error(SqliteException Ex)
        {
            int id = ErrorId(Ex);
            return id == 0 ? (Exception)Ex : new VistaDBException(id, Ex.Message, Ex);
        }

        private static Exception Cause(Exception Ex)
        {
            if (Ex is SqliteException sqliteEx)
                return Error(sqliteEx);
            if (Ex is UnauthorizedAccessException)
                return new VistaDBException(Err_ReadOnly, Ex.Message, Ex);
            if (Ex is IOException)
                return new VistaDBException(Err_FileLocked, Ex.Message, Ex);
            return Ex;
        }

        #endregion

        #region values

        /// <summary>
        /// Value as SQLite stores it: Bit as 0/1, UniqueIdentifier as text, DateTime as sortable text, Real as double
        /// </summary>
        public static object ToDb(object Value)
        {
            switch (Value)
            {
                case null:
                    return DBNull.Value;
                case string str when str.IndexOf('\0') >= 0:
                    return "\u0001NUL:" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
                case bool b:
                    return b ? 1L : 0L;
                case Guid g:
                    return g.ToString("D");
                case DateTime dt:
                    return dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                    return Convert.ToInt64(Value, CultureInfo.InvariantCulture);
                case float _:
                case double _:
                case decimal _:
                    return Convert.ToDouble(Value, CultureInfo.InvariantCulture);
                case char c:
                    return c.ToString();
                default:
                    return Value;
            }
        }

        /// <summary>
        /// Value as VistaDB returns it, by the column's declared type (VDB_Int, VDB_NVarChar(50)... see SqlTranslator)
        /// </summary>
        public static object FromDb(object Value, string DeclaredType)
        {
            if (Value == null || Value is DBNull)
                return DBNull.Value;
            if (Value is string enc && enc.StartsWith("\u0001NUL:", StringComparison.Ordinal))
                return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(enc.Substring(5)));

            string type = DeclaredType ?? string.Empty;
            if (type.StartsWith(SqlTranslator.TypePrefix, StringComparison.OrdinalIgnoreCase))
                type = type.Substring(SqlTranslator.TypePrefix.Length);
            int dim = type.IndexOf('(');
            if (dim >= 0)
                type = type.Substring(0, dim);

            switch (type.Trim().ToUpperInvariant())
            {
                case "INT":
                case "INTEGER":
                    return Convert.ToInt32(Value, CultureInfo.InvariantCulture);

                case "BIT":
                    return Convert.ToInt64(Value, CultureInfo.InvariantCulture) != 0;

                case "UNIQUEIDENTIFIER":
                    return Value is byte[] bytes ? new Guid(bytes) : new Guid(Convert.ToString(Value, CultureInfo.InvariantCulture));

                case "DATETIME":
                    if (Value is string s)
                    {
                        if (DateTime.TryParseExact(s, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
                            return dt;
                        return DateTime.Parse(s, CultureInfo.InvariantCulture);
                    }
                    return Value;

                case "REAL":
                    return Convert.ToSingle(Value, CultureInfo.InvariantCulture);

                case "FLOAT":
                    return Convert.ToDouble(Value, CultureInfo.InvariantCulture);

                case "TIMESTAMP":
                    return Convert.ToInt64(Value, CultureInfo.InvariantCulture);

                default:
                    return Value;
            }
        }

        #endregion
    }
}
