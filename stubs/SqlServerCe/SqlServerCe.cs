// Stand-in for SQL Server Compact (System.Data.SqlServerCe): not served by any registry here, and its
// engine is Windows-only native code. These are only the members Easy Database calls; the work is
// handed to SQLite through Microsoft.Data.Sqlite, so an .sdf file is a SQLite database file.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe {
    public class SqlCeConnection : SqliteConnection {
        /// <summary>
        /// "Data Source=file;Password=..."; like SQL Server Compact, a missing file is not created,
        /// and Close lets go of the file.
        /// </summary>
        public SqlCeConnection(string connectionString) : base(connectionString + ";Mode=ReadWrite;Pooling=False") {
        }

        /// <summary>
        /// The database file's path: the window shows it as its title.
        /// </summary>
        public override string Database {
            get { return DataSource; }
        }

        public override SqliteCommand CreateCommand() {
            return new SqlCeCommand("", this);
        }
    }

    /// <summary>
    /// Translates the T-SQL forms that SQLite lacks: [names] with ]] inside, INFORMATION_SCHEMA.TABLES,
    /// @@IDENTITY and an ID int identity(seed, 1) primary key.
    /// </summary>
    public class SqlCeCommand : SqliteCommand {
        private const string BracketName = @"\[(?:[^\]]|\]\])*\]";
        private static readonly Regex Identity = new Regex(@"^(Create Table (" + BracketName + @"|\w+) \(ID) int identity\((\d+), *1\) PRIMARY KEY", RegexOptions.IgnoreCase);
        private static readonly Regex QuotedName = new Regex("\"(?:[^\"]|\"\")*\"|" + BracketName);
        private const string TableList = "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table' AND name NOT GLOB 'sqlite_*')";

        public SqlCeCommand(string commandText, SqlCeConnection connection) : base(commandText, connection) {
        }

        public override string CommandText {
            get { return base.CommandText; }
            set {
                string text = value ?? "";
                Match identity = Identity.Match(text);
                if (identity.Success) {
                    // The new table's sequence starts below the seed, so its first ID is the seed.
                    text = Identity.Replace(text, "$1 INTEGER PRIMARY KEY AUTOINCREMENT")
                        + "; INSERT INTO sqlite_sequence (name, seq) VALUES (@IdentityTable, @IdentitySeed - 1)";
                    Parameters.AddWithValue("@IdentityTable", Unbracket(identity.Groups[2].Value));
                    Parameters.AddWithValue("@IdentitySeed", long.Parse(identity.Groups[3].Value));
                }
                // A [name] becomes a "name"; a "name" (as the command builder writes them) stays.
                text = QuotedName.Replace(text, name => name.Value.StartsWith("[")
                    ? "\"" + Unbracket(name.Value).Replace("\"", "\"\"") + "\"" : name.Value);
                base.CommandText = text.Replace("INFORMATION_SCHEMA.TABLES", TableList).Replace("@@IDENTITY", "last_insert_rowid()");
            }
        }

        private static string Unbracket(string name) {
            return name.StartsWith("[") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name;
        }

        public new SqlCeDataReader ExecuteReader() {
            return new SqlCeDataReader(base.ExecuteReader());
        }

        /// <summary>
        /// The command builder asks for the schema with key information, which SQLite's reader gives
        /// from a plain execution.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
            return base.ExecuteDbDataReader(behavior & ~(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo));
        }
    }

    public class SqlCeDataReader {
        private readonly SqliteDataReader Reader;

        internal SqlCeDataReader(SqliteDataReader reader) {
            Reader = reader;
        }

        public bool Read() {
            return Reader.Read();
        }

        public int FieldCount {
            get { return Reader.FieldCount; }
        }

        /// <summary>
        /// DBNull for a NULL value.
        /// </summary>
        public object this[int ordinal] {
            get { return Reader.GetValue(ordinal); }
        }
    }

    public class SqlCeDataAdapter : DbDataAdapter {
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;
        public event EventHandler<RowUpdatedEventArgs> RowUpdated;

        public SqlCeDataAdapter(SqlCeCommand selectCommand) {
            SelectCommand = selectCommand;
        }

        protected override void OnRowUpdating(RowUpdatingEventArgs value) {
            RowUpdating?.Invoke(this, value);
        }

        protected override void OnRowUpdated(RowUpdatedEventArgs value) {
            RowUpdated?.Invoke(this, value);
        }
    }

    /// <summary>
    /// Once joined to an adapter, supplies the INSERT, UPDATE and DELETE for the rows that the
    /// adapter's Update finds added, changed and deleted.
    /// </summary>
    public class SqlCeCommandBuilder : DbCommandBuilder {
        public SqlCeCommandBuilder(SqlCeDataAdapter adapter) {
            // SQLite's own quotes, so that a name holding ] still saves.
            QuotePrefix = "\"";
            QuoteSuffix = "\"";
            DataAdapter = adapter;
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) {
            // The base builder sets Size to 0, which SQLite would take as a limit of no characters.
            parameter.Size = -1;
        }

        protected override string GetParameterName(int parameterOrdinal) {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName) {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal) {
            return GetParameterName(parameterOrdinal);
        }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
            if (adapter == DataAdapter) ((SqlCeDataAdapter)adapter).RowUpdating -= Handler;
            else ((SqlCeDataAdapter)adapter).RowUpdating += Handler;
        }

        private void Handler(object sender, RowUpdatingEventArgs e) {
            RowUpdatingHandler(e);
        }
    }
}
