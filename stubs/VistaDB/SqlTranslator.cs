// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace VistaDB
{
    /// <summary>
    /// Turns the T-SQL of VistaDB into SQLite's
    /// </summary>
    internal static class SqlTranslator
    {
        /// <summary>
        /// Columns are declared as VDB_(VistaDB type), so that SQLite keeps the type and Mono.Data.Sqlite returns the stored value
        /// </summary>
        public const string TypePrefix = "VDB_";

        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;

        private static readonly Regex m_CreateDatabase = new Regex(@"^CREATE\s+DATABASE\s+'((?:[^']|'')*)'(.*)$", Options);
        private static readonly Regex m_PageSize = new Regex(@"PAGE\s+SIZE\s+(\d+)", Options);
        private static readonly Regex m_CaseSensitive = new Regex(@"CASE\s+SENSITIVE\s+(TRUE|FALSE)", Options);
        private static readonly Regex m_Top = new Regex(@"^SELECT\s+TOP\s+(\d+)\s+(.*)$", Options);
        private static readonly Regex m_Identity = new Regex(@"^SELECT\s+@@IDENTITY\s+FROM\s+(\S+)$", Options);
        private static readonly Regex m_CreateTable = new Regex(@"^CREATE\s+TABLE\s+(\S+)\s*\((.*)\)$", Options);
        private static readonly Regex m_AddForeignKey = new Regex(@"^ALTER\s+TABLE\s+(\S+)\s+ADD\s+FOREIGN\s+KEY\s*\(\s*([^)\s]+)\s*\)\s*REFERENCES\s+([^\s(]+)\s*\(\s*([^)\s]+)\s*\)(?:\s+ON\s+DELETE\s+(CASCADE|SET\s+NULL|NO\s+ACTION))?$", Options);
        private static readonly Regex m_AddColumn = new Regex(@"^ALTER\s+TABLE\s+(\S+)\s+ADD\s+(?:COLUMN\s+)?(.*)$", Options);
        private static readonly Regex m_DropTable = new Regex(@"^DROP\s+TABLE\s+(\S+)$", Options);
        private static readonly Regex m_Column = new Regex(@"^(\S+)\s+(\w+)\s*(\(\s*[\d\s,]+\))?(.*)$", Options);
        private static readonly Regex m_IdentityColumn = new Regex(@"\bIDENTITY\s*\(", Options);
        private static readonly Regex m_TextType = new Regex(@"CHAR|TEXT", Options);

        /// <summary>
        /// Statements of a command, split at the semicolons outside quotes
        /// </summary>
        public static List<string> Split(string Sql)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            char quote = '\0';
            foreach (char c in Sql ?? string.Empty)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '[')
                {
                    quote = ']';
                }
                else if (c == ';')
                {
                    Add(list, sb);
                    continue;
                }
                sb.Append(c);
            }
            Add(list, sb);
            return list;
        }

        private static void Add(List<string> List, StringBuilder Sb)
        {
            string statement = Sb.ToString().Trim();
            if (statement.Length > 0)
                List.Add(statement);
            Sb.Clear();
        }

        /// <summary>
        /// CREATE DATABASE '(file)', PAGE SIZE (KB), LCID (n), CASE SENSITIVE (TRUE|FALSE): false if the statement is another
        /// </summary>
        public static bool IsCreateDatabase(string Statement, out string FileName, out int PageSizeKB, out bool CaseSensitive)
        {
            Match m = m_CreateDatabase.Match(Statement);
            FileName = m.Success ? m.Groups[1].Value.Replace("''", "'") : null;
            Match pageSize = m_PageSize.Match(m.Groups[2].Value);
            PageSizeKB = pageSize.Success ? int.Parse(pageSize.Groups[1].Value) : 4;
            Match caseSensitive = m_CaseSensitive.Match(m.Groups[2].Value);
            CaseSensitive = caseSensitive.Success && caseSensitive.Groups[1].Value.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            return m.Success;
        }

        /// <summary>
        /// SQLite statements for one T-SQL statement
        /// </summary>
        public static List<string> Translate(SqliteConnection Conn, string Statement)
        {
            var list = new List<string>();
            Match m;

            if ((m = m_Top.Match(Statement)).Success)
            {
                list.Add("SELECT " + m.Groups[2].Value + " LIMIT " + m.Groups[1].Value);
            }
            else if ((m = m_Identity.Match(Statement)).Success)
            {
                list.Add("SELECT seq AS \"@@IDENTITY\" FROM sqlite_sequence WHERE name = " + Literal(Unquote(m.Groups[1].Value)) + " COLLATE NOCASE");
            }
            else if ((m = m_CreateTable.Match(Statement)).Success)
            {
                bool caseSensitive = IsCaseSensitive(Conn);
                var columns = new List<string>();
                var triggers = new List<string>();
                foreach (string def in SplitColumns(m.Groups[2].Value))
                {
                    columns.Add(Column(m.Groups[1].Value, def, caseSensitive, triggers));
                }
                list.Add("CREATE TABLE " + m.Groups[1].Value + " (" + string.Join(", ", columns) + ")");
                list.AddRange(triggers);
            }
            else if ((m = m_AddForeignKey.Match(Statement)).Success)
            {
                list.AddRange(ForeignKey(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value, m.Groups[5].Value));
            }
            else if ((m = m_AddColumn.Match(Statement)).Success)
            {
                bool caseSensitive = IsCaseSensitive(Conn);
                foreach (string def in SplitColumns(m.Groups[2].Value))
                {
                    var triggers = new List<string>();
                    list.Add("ALTER TABLE " + m.Groups[1].Value + " ADD COLUMN " + Column(m.Groups[1].Value, def, caseSensitive, triggers));
                    list.AddRange(triggers);
                }
            }
            else if ((m = m_DropTable.Match(Statement)).Success)
            {
                // its foreign keys go with the table: the delete triggers on the referenced tables too
                list.Add(Statement);
                string prefix = "FK." + Unquote(m.Groups[1].Value) + ".";
                using (var cmd = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'trigger' AND substr(name, 1, length(@0)) = @0 COLLATE NOCASE", Conn))
                {
                    cmd.Parameters.AddWithValue("@0", prefix);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add("DROP TRIGGER IF EXISTS " + Quote(reader.GetString(0)));
                        }
                    }
                }
            }
            else
            {
                list.Add(Statement);
            }

            return list;
        }

        private static bool IsCaseSensitive(SqliteConnection Conn)
        {
            return Convert.ToInt64(SqliteFile.Scalar(Conn, "SELECT CaseSensitive FROM " + SqliteFile.MetaTable)) != 0;
        }

        private static List<string> SplitColumns(string Defs)
        {
            var list = new List<string>();
            int depth = 0;
            int start = 0;
            for (int i = 0; i < Defs.Length; i++)
            {
                if (Defs[i] == '(')
                    depth++;
                else if (Defs[i] == ')')
                    depth--;
                else if (Defs[i] == ',' && depth == 0)
                {
                    list.Add(Defs.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            list.Add(Defs.Substring(start).Trim());
            list.RemoveAll(x => x.Length == 0);
            return list;
        }

        /// <summary>
        /// Column definition: Int IDENTITY(1,1) PRIMARY KEY becomes SQLite's autoincrement key, text columns compare
        /// without case unless the database is case sensitive, a Timestamp column gets its row version triggers
        /// </summary>
        private static string Column(string Table, string Def, bool CaseSensitive, List<string> Triggers)
        {
            Match m = m_Column.Match(Def);
            if (!m.Success)
                return Def;

            string name = m.Groups[1].Value;
            string type = m.Groups[2].Value;
            string rest = m.Groups[4].Value.Trim();

            // IDENTITY(seed, step) and the rest of the definition are dropped, so keys start at 1
            // and rise by 1, unlike T-SQL, which starts at the seed and adds the step.
            if (m_IdentityColumn.IsMatch(rest))
                return name + " INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL";

            if (type.Equals("Timestamp", StringComparison.OrdinalIgnoreCase))
                Triggers.AddRange(RowVersion(Table, name));

            var sb = new StringBuilder();
            sb.Append(name).Append(' ').Append(TypePrefix).Append(type).Append(m.Groups[3].Value.Replace(" ", string.Empty));
            // SQLite's NOCASE folds only ASCII letters, so non-ASCII letters that differ only in
            // case still compare unequal, unlike a case-insensitive T-SQL collation, which folds
            // them too.
            if (!CaseSensitive && m_TextType.IsMatch(type))
                sb.Append(" COLLATE NOCASE");
            if (rest.Length > 0)
                sb.Append(' ').Append(rest);
            return sb.ToString();
        }

        /// <summary>
        /// A Timestamp column takes the next row version of the database on every insert and update of its row
        /// </summary>
        private static IEnumerable<string> RowVersion(string Table, string Column)
        {
            string t = Quote(Table);
            string c = Quote(Column);
            string body = " BEGIN UPDATE " + SqliteFile.MetaTable + " SET RowVersion = RowVersion + 1; UPDATE " + t + " SET " + c
                + " = (SELECT RowVersion FROM " + SqliteFile.MetaTable + ") WHERE rowid = NEW.rowid; END";
            string name = "TS." + Unquote(Table) + "." + Unquote(Column) + ".";

            yield return "CREATE TRIGGER " + Quote(name + "insert") + " AFTER INSERT ON " + t + body;
            yield return "CREATE TRIGGER " + Quote(name + "update") + " AFTER UPDATE ON " + t + " WHEN NEW." + c + " IS OLD." + c + body;
            yield return "UPDATE " + t + " SET " + c + " = NULL";
        }

        /// <summary>
        /// ALTER TABLE (child) ADD FOREIGN KEY (column) REFERENCES (parent)(key) [ON DELETE CASCADE | SET NULL]:
        /// SQLite adds no constraint to an existing table, so an index and triggers keep it
        /// </summary>
        private static IEnumerable<string> ForeignKey(string Child, string Column, string Parent, string Key, string OnDelete)
        {
            // Rows already in the child table are not checked against the parent here, unlike
            // T-SQL, which by default rejects the new constraint when any existing row has no
            // parent.
            string c = Quote(Child);
            string col = Quote(Column);
            string p = Quote(Parent);
            string k = Quote(Key);
            string name = "FK." + Unquote(Child) + "." + Unquote(Column) + ".";
            string noParent = " WHEN NEW." + col + " IS NOT NULL AND NOT EXISTS (SELECT 1 FROM " + p + " WHERE " + k + " = NEW." + col + ")"
                + " BEGIN SELECT RAISE(ABORT, " + Literal("Foreign key " + Unquote(Child) + "." + Unquote(Column) + ": no such row in " + Unquote(Parent)) + "); END";

            yield return "CREATE INDEX IF NOT EXISTS " + Quote(name + "index") + " ON " + c + " (" + col + ")";
            yield return "CREATE TRIGGER " + Quote(name + "insert") + " BEFORE INSERT ON " + c + noParent;
            yield return "CREATE TRIGGER " + Quote(name + "update") + " BEFORE UPDATE OF " + col + " ON " + c + noParent;

            // Only deleting a parent row is handled; changing a referenced parent key is let
            // through, unlike T-SQL, which under NO ACTION also rejects an update that leaves
            // child rows without a parent.
            switch (Regex.Replace(OnDelete ?? string.Empty, @"\s+", " ").ToUpperInvariant())
            {
                case "CASCADE":
                    yield return "CREATE TRIGGER " + Quote(name + "delete") + " AFTER DELETE ON " + p
                        + " BEGIN DELETE FROM " + c + " WHERE " + col + " = OLD." + k + "; END";
                    break;

                case "SET NULL":
                    yield return "CREATE TRIGGER " + Quote(name + "delete") + " AFTER DELETE ON " + p
                        + " BEGIN UPDATE " + c + " SET " + col + " = NULL WHERE " + col + " = OLD." + k + "; END";
                    break;

                default:
                    yield return "CREATE TRIGGER " + Quote(name + "delete") + " BEFORE DELETE ON " + p
                        + " WHEN EXISTS (SELECT 1 FROM " + c + " WHERE " + col + " = OLD." + k + ")"
                        + " BEGIN SELECT RAISE(ABORT, " + Literal("Foreign key " + Unquote(Child) + "." + Unquote(Column) + ": rows still reference " + Unquote(Parent)) + "); END";
                    break;
            }
        }

        public static string Unquote(string Name)
        {
            if (Name.Length >= 2 && ((Name[0] == '[' && Name[Name.Length - 1] == ']') || (Name[0] == '"' && Name[Name.Length - 1] == '"')))
                return Name.Substring(1, Name.Length - 2);
            return Name;
        }

        public static string Quote(string Name)
        {
            return "\"" + Unquote(Name).Replace("\"", "\"\"") + "\"";
        }

        private static string Literal(string Text)
        {
            return "'" + Text.Replace("'", "''") + "'";
        }
    }
}
