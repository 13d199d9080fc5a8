// Stand-in for SQL Server's ADO.NET provider (System.Data.SqlClient), which has no server here: a provider
// under the same invariant name that runs the T-SQL that EF's SQL Server generator writes on SQLite
// (Mono.Data.Sqlite over the system libsqlite3). All schemas share one SQLite file, as SQLite lets a lasting view read
// only the tables of its own file: [schema].[table] is the table [schema.table] there (TSqlRewriter), so the service's
// views over the main database are plain SQLite views. T-SQL's CONCAT is added as a SQLite function.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

[assembly: System.Web.PreApplicationStartMethod(typeof(SqlServer.StandIn.StandInFactory), "PreStart")]

namespace SqlServer.StandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public const string Invariant = "System.Data.SqlClient";
        public static readonly StandInFactory Instance = new StandInFactory();
        static readonly object Lock = new object();
        static bool _installed;

        /// <summary>Run by ASP.NET before Application_Start.</summary>
        public static void PreStart() => Install();

        /// <summary>
        /// Puts this factory into the System.Data.SqlClient row of DbProviderFactories (a config row for that
        /// invariant is dropped silently, the framework's own comes first) and registers the EF6 provider services
        /// for it. Call before the first DbContext is used.
        /// </summary>
        public static void Install()
        {
            lock (Lock)
            {
                if (_installed) return;
                _installed = true;
                DbProviderFactories.GetFactoryClasses();
                var table = (DataTable)typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                var old = table.Rows.Find(Invariant);
                if (old != null) table.Rows.Remove(old);
                var vals = new object[table.Columns.Count];
                vals[table.Columns["Name"].Ordinal] = "SQL Server stand-in (SQLite)";
                vals[table.Columns["Description"].Ordinal] = "SQLite behind the " + Invariant + " name";
                vals[table.Columns["InvariantName"].Ordinal] = Invariant;
                vals[table.Columns["AssemblyQualifiedName"].Ordinal] = typeof(StandInFactory).AssemblyQualifiedName;
                table.Rows.Add(vals);
                DbConfiguration.Loaded += (s, e) => e.AddDependencyResolver(new Resolver(), true);
            }
        }

        /// <summary>
        /// Gives EF its own name for this factory, so EF takes these provider services and none of SQL Server's
        /// (its migrations SQL generator would otherwise create the tables), with no config entry.
        /// </summary>
        sealed class Resolver : IDbDependencyResolver, IProviderInvariantName
        {
            public string Name => "SqlServer.StandIn";
            public object GetService(Type type, object key) =>
                type == typeof(IProviderInvariantName) && key is StandInFactory ? this
                : type == typeof(DbProviderServices) && Name.Equals(key) ? StandInProviderServices.Instance
                : type == typeof(DbProviderFactory) && Name.Equals(key) ? (object)Instance : null;
            public IEnumerable<object> GetServices(Type type, object key) { var o = GetService(type, key); return o == null ? new object[0] : new[] { o }; }
        }

        /// <summary>Runs a T-SQL script once per database (remembered by file name in dbo.__StandInScript). Call after the tables it uses exist.</summary>
        public static bool ApplyScriptOnce(string connectionString, string scriptPath)
        {
            using (var c = new StandInConnection(connectionString))
            {
                c.Open();
                c.Exec("CREATE TABLE IF NOT EXISTS [dbo.__StandInScript] ([Name] TEXT PRIMARY KEY)");
                using (var t = c.Inner.BeginTransaction())
                using (var cmd = c.Inner.CreateCommand())
                {
                    cmd.Parameters.Add(new SqliteParameter("@name", Path.GetFileName(scriptPath)));
                    cmd.CommandText = "SELECT COUNT(*) FROM [dbo.__StandInScript] WHERE [Name] = @name";
                    if (Convert.ToInt64(cmd.ExecuteScalar()) > 0) return false;
                    c.Exec(TSqlRewriter.Rewrite(File.ReadAllText(scriptPath)));
                    cmd.CommandText = "INSERT INTO [dbo.__StandInScript] ([Name]) VALUES (@name)";
                    cmd.ExecuteNonQuery();
                    t.Commit();
                    return true;
                }
            }
        }

        public override DbConnection CreateConnection() => new StandInConnection();
        public override DbCommand CreateCommand() => new StandInCommand();
        /// <summary>
        /// Hands out SqliteParameter rather than the SqlParameter that SqlClientFactory gives, so
        /// SqlDbType and the other SqlParameter-only members are not available to callers.
        /// </summary>
        public override DbParameter CreateParameter() => new SqliteParameter();
    }

    /// <summary>
    /// Takes a SqlClient connection string. The database is named by AttachDbFilename, else Initial Catalog
    /// (a path; |DataDirectory| and relative paths resolve against the DataDirectory / the app base directory;
    /// ".mdf" is dropped) and lives in the file "&lt;path&gt;.db".
    /// </summary>
    public sealed class StandInConnection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();
        string _cs = "";

        static StandInConnection() => SqliteFunction.RegisterFunction(typeof(Concat));

        /// <summary>T-SQL's CONCAT: the arguments as text, NULL as empty.</summary>
        [SqliteFunction(Name = "CONCAT", Arguments = -1, FuncType = FunctionType.Scalar)]
        sealed class Concat : SqliteFunction
        {
            public override object Invoke(object[] args) => string.Concat(args.Select(a => Values.FromStore(a, typeof(string)) as string));
        }

        public StandInConnection() { }
        public StandInConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get => _cs; set => _cs = value ?? ""; }
        SqlConnectionStringBuilder Builder => new SqlConnectionStringBuilder(_cs);
        public override string Database => Builder.InitialCatalog;
        public override string DataSource => Builder.DataSource;
        /// <summary>
        /// A fixed version string instead of the version reported by a connected server.
        /// </summary>
        public override string ServerVersion => "11.00.0000";
        public override ConnectionState State => Inner.State;
        protected override DbProviderFactory DbProviderFactory => StandInFactory.Instance;
        /// <summary>
        /// Always throws, whereas SqlConnection.ChangeDatabase switches an open connection to
        /// another database.
        /// </summary>
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        internal string FilePath
        {
            get
            {
                var b = Builder;
                // Data Source and the server name play no part here; only AttachDbFilename or
                // Initial Catalog picks the database. For example, Initial
                // Catalog=|DataDirectory|\Shop.mdf with DataDirectory /srv/app/App_Data becomes
                // /srv/app/App_Data/Shop.mdf, which loses ".mdf" to give /srv/app/App_Data/Shop,
                // and Open stores it in Shop.db.
                var p = (string.IsNullOrEmpty(b.AttachDBFilename) ? b.InitialCatalog : b.AttachDBFilename).Replace('\\', '/');
                if (p.Length == 0) throw new InvalidOperationException("Initial Catalog or AttachDbFilename must name the database file");
                var dataDir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                if (p.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase)) p = Path.Combine(dataDir, p.Substring(15).TrimStart('/'));
                p = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p));
                return p.EndsWith(".mdf", StringComparison.OrdinalIgnoreCase) ? p.Substring(0, p.Length - 4) : p;
            }
        }

        public override void Open()
        {
            if (Inner.State == ConnectionState.Open) return;
            var path = FilePath;
            // Unlike SqlConnection, opening creates the folder when it is missing, and SQLite
            // creates the database file. Commands also wait up to five seconds on a locked file
            // instead of failing at once.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Inner.ConnectionString = "Data Source=" + path + ".db;Version=3";
            Inner.Open();
            Exec("PRAGMA busy_timeout=5000");
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        internal void Exec(string sql)
        {
            using (var c = Inner.CreateCommand()) { c.CommandText = sql; c.ExecuteNonQuery(); }
        }

        public override void Close()
        {
            if (Inner.State == ConnectionState.Closed) return;
            Inner.Close();
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }
        protected override DbTransaction BeginDbTransaction(IsolationLevel il) => new StandInTransaction(this, Inner.BeginTransaction());
        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };
        protected override void Dispose(bool disposing) { if (disposing) { Close(); Inner.Dispose(); } base.Dispose(disposing); }
    }

    public sealed class StandInTransaction : DbTransaction
    {
        readonly StandInConnection _conn;
        internal readonly SqliteTransaction Inner;
        public StandInTransaction(StandInConnection c, SqliteTransaction t) { _conn = c; Inner = t; }
        protected override DbConnection DbConnection => _conn;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();
        protected override void Dispose(bool d) { if (d) Inner.Dispose(); base.Dispose(d); }
    }

    /// <summary>Holds T-SQL; rewrites it for SQLite when it runs. ExpectedTypes: the CLR types EF reads per result column.</summary>
    public sealed class StandInCommand : DbCommand, ICloneable
    {
        readonly SqliteCommand _holder = new SqliteCommand();
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => _holder.Parameters;
        protected override DbTransaction DbTransaction { get; set; }
        public Type[] ExpectedTypes { get; set; }

        /// <summary>
        /// Does nothing, so a running command goes on, unlike SqlCommand.Cancel, which tries to
        /// stop it on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqliteParameter();

        public object Clone()
        {
            // The clone gets no Connection or Transaction, whereas SqlCommand.Clone copies both,
            // so a caller must set them before running it.
            var c = new StandInCommand { CommandText = CommandText, CommandTimeout = CommandTimeout, CommandType = CommandType, ExpectedTypes = ExpectedTypes };
            foreach (SqliteParameter p in _holder.Parameters)
                c.Parameters.Add(new SqliteParameter(p.ParameterName, p.DbType) { Value = p.Value, Direction = p.Direction, Size = p.Size });
            return c;
        }

        SqliteCommand Build()
        {
            var conn = (StandInConnection)DbConnection ?? throw new InvalidOperationException("No connection");
            var cmd = conn.Inner.CreateCommand();
            cmd.CommandText = TSqlRewriter.Rewrite(CommandText);
            cmd.CommandTimeout = CommandTimeout;
            if (DbTransaction is StandInTransaction t) cmd.Transaction = t.Inner;
            foreach (SqliteParameter p in _holder.Parameters)
            {
                var v = Values.ToStore(p.Value);
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName,
                    v is byte[] ? DbType.Binary : v is long ? DbType.Int64 : v is double ? DbType.Double : DbType.String) { Value = v });
            }
            return cmd;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var cmd = Build();
            // SequentialAccess is cleared, so columns can be read in any order and more than once.
            // With that flag, SqlClient allows only forward reads through a row.
            return new StandInReader(cmd.ExecuteReader(behavior & ~CommandBehavior.SequentialAccess), ExpectedTypes, cmd);
        }
        public override int ExecuteNonQuery() { using (var cmd = Build()) return cmd.ExecuteNonQuery(); }
        public override object ExecuteScalar() { using (var r = ExecuteDbDataReader(CommandBehavior.Default)) return r.Read() ? r.GetValue(0) : null; }
    }

    /// <summary>
    /// Storage: Guid as lower-case text, DateTime as "yyyy-MM-dd HH:mm:ss.fffffff", DateTimeOffset as that in UTC plus
    /// "+00:00" (sorts and compares by instant), bool as 0/1, decimal as a double (exact to 15 significant digits), byte[] as BLOB.
    /// </summary>
    public static class Values
    {
        public const string DtFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        public static object ToStore(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case DBNull _: case string _: case byte[] _: case double _: return v;
                case Guid g: return g.ToString("D");
                case DateTimeOffset o: return o.UtcDateTime.ToString(DtFormat, CultureInfo.InvariantCulture) + "+00:00";
                case DateTime d: return d.ToString(DtFormat, CultureInfo.InvariantCulture);
                case TimeSpan ts: return ts.ToString("c");
                case bool b: return b ? 1L : 0L;
                case decimal m: return double.Parse(m.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                case float f: return (double)f;
                case char c: return c.ToString();
                case Enum e: return Convert.ToInt64(e);
                default: return v.GetType().IsPrimitive ? (object)Convert.ToInt64(v) : v.ToString();
            }
        }

        public static object FromStore(object v, Type t)
        {
            if (v == null || v is DBNull || t == null || t.IsInstanceOfType(v)) return v ?? DBNull.Value;
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(Guid)) return v is byte[] b ? new Guid(b) : Guid.Parse(v.ToString());
            if (t == typeof(DateTimeOffset)) return DateTimeOffset.Parse(v.ToString(), inv, DateTimeStyles.AssumeUniversal);
            if (t == typeof(DateTime)) return DateTime.Parse(v.ToString(), inv, DateTimeStyles.None);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(v.ToString(), inv);
            if (t == typeof(bool)) return v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(v, inv) != 0;
            if (t == typeof(string)) return Convert.ToString(v, inv);
            if (t == typeof(byte[])) return v is string s2 ? System.Text.Encoding.UTF8.GetBytes(s2) : v;
            if (t == typeof(decimal) && v is double d)
            {   // the shortest text that gives the same double back, so 8.682127123456789 stays 8.682127123456789m
                var txt = d.ToString("G15", inv);
                if (double.Parse(txt, inv) != d) txt = d.ToString("G16", inv);
                if (double.Parse(txt, inv) != d) txt = d.ToString("G17", inv);
                return decimal.Parse(txt, NumberStyles.Float, inv);
            }
            return Convert.ChangeType(v, t, inv);
        }
    }

    public sealed class StandInReader : DbDataReader
    {
        readonly SqliteDataReader _r; readonly SqliteCommand _cmd; Type[] _expected;
        public StandInReader(SqliteDataReader r, Type[] expected, SqliteCommand cmd) { _r = r; _expected = expected; _cmd = cmd; }
        Type Exp(int i) => _expected != null && i < _expected.Length ? _expected[i] : null;
        T Get<T>(int i) => (T)Values.FromStore(_r.GetValue(i), typeof(T));

        public override object GetValue(int i) => Values.FromStore(_r.GetValue(i), Exp(i));
        public override bool GetBoolean(int i) => Get<bool>(i);
        public override byte GetByte(int i) => Get<byte>(i);
        /// <summary>
        /// Returns the first character of the text, whereas SqlDataReader.GetChar throws
        /// NotSupportedException. An empty string fails here with IndexOutOfRangeException.
        /// </summary>
        public override char GetChar(int i) => Get<string>(i)[0];
        public override DateTime GetDateTime(int i) => Get<DateTime>(i);
        public override decimal GetDecimal(int i) => Get<decimal>(i);
        public override double GetDouble(int i) => Get<double>(i);
        public override float GetFloat(int i) => Get<float>(i);
        public override Guid GetGuid(int i) => Get<Guid>(i);
        public override short GetInt16(int i) => Get<short>(i);
        public override int GetInt32(int i) => Get<int>(i);
        public override long GetInt64(int i) => Get<long>(i);
        public override string GetString(int i) => Get<string>(i);
        public override long GetBytes(int i, long off, byte[] buf, int bo, int len)
        {
            var b = Get<byte[]>(i); if (buf == null) return b.Length;
            var n = (int)Math.Min(len, b.Length - off); if (n <= 0) return 0; Array.Copy(b, off, buf, bo, n); return n;
        }
        public override long GetChars(int i, long off, char[] buf, int bo, int len)
        {
            var s = Get<string>(i); if (buf == null) return s.Length;
            var n = (int)Math.Min(len, s.Length - off); if (n <= 0) return 0; s.CopyTo((int)off, buf, bo, n); return n;
        }
        public override Type GetFieldType(int i) => Exp(i) ?? _r.GetFieldType(i);
        /// <summary>
        /// Gives SQLite's declared column type, not a SQL Server type name such as nvarchar or
        /// datetime2.
        /// </summary>
        public override string GetDataTypeName(int i) => _r.GetDataTypeName(i);
        public override string GetName(int i) => _r.GetName(i);
        public override int GetOrdinal(string name) => _r.GetOrdinal(name);
        public override int GetValues(object[] values) { int n = Math.Min(values.Length, FieldCount); for (int i = 0; i < n; i++) values[i] = GetValue(i); return n; }
        public override bool IsDBNull(int i) => _r.IsDBNull(i);
        public override int FieldCount => _r.FieldCount;
        public override object this[int i] => GetValue(i);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int RecordsAffected => _r.RecordsAffected;
        public override bool HasRows => _r.HasRows;
        public override bool IsClosed => _r.IsClosed;
        public override int Depth => 0;
        public override bool Read() => _r.Read();
        /// <summary>
        /// The expected types apply only to the first result. Later results come back as SQLite
        /// stores them, for example dates as text, where SqlClient would give typed values.
        /// </summary>
        public override bool NextResult() { _expected = null; return _r.NextResult(); }
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override void Close() { _r.Close(); _cmd.Dispose(); }
        protected override void Dispose(bool d) { if (d) Close(); base.Dispose(d); }
    }
}
