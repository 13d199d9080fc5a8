// Stand-in for EF6's SQL Server provider services (EntityFramework.SqlServer) on the SQLite-backed SqlClient
// stand-in: EF's own SQL Server manifest and SQL generation, run through StandInCommand; database creation
// builds each model's missing tables and columns, with the store-generated values SQL Server would give; a view of
// that name stands for the table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServer.StandIn
{
    public sealed class StandInProviderServices : DbProviderServices
    {
        public static readonly StandInProviderServices Instance = new StandInProviderServices();
        const string Token = "2012";
        static DbProviderServices Sql => SqlProviderServices.Instance;

        /// <summary>
        /// Always answers the 2012 token without opening or reading the connection, where
        /// SqlProviderServices asks the server for its version to choose the token.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => Token;
        /// <summary>
        /// The manifestToken argument is ignored and the 2012 manifest comes back for every token,
        /// unlike SqlProviderServices, which returns the manifest of the token it is given.
        /// </summary>
        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => Sql.GetProviderManifest(Token);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree tree)
        {
            // The SQL comes from EF's real SQL Server generator, but the definition hands out
            // clones of a StandInCommand holding SqliteParameter copies, not the SqlCommand
            // objects that SqlProviderServices creates.
            var sqlCmd = Sql.CreateCommandDefinition(manifest, tree).CreateCommand();
            var cmd = new StandInCommand { CommandText = sqlCmd.CommandText, CommandType = sqlCmd.CommandType };
            foreach (DbParameter p in sqlCmd.Parameters)
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.DbType) { Value = p.Value, Direction = p.Direction, Size = p.Size });
            var row = tree is DbQueryCommandTree q ? (q.Query.ResultType.EdmType as CollectionType)?.TypeUsage.EdmType as RowType
                : tree is DbInsertCommandTree i ? i.Returning?.ResultType.EdmType as RowType
                : tree is DbUpdateCommandTree u ? u.Returning?.ResultType.EdmType as RowType : null;
            cmd.ExpectedTypes = row?.Properties.Select(p => (p.TypeUsage.EdmType as PrimitiveType)?.ClrEquivalentType).ToArray();
            return new Def(cmd);
        }

        sealed class Def : DbCommandDefinition
        {
            readonly StandInCommand _proto;
            public Def(StandInCommand proto) { _proto = proto; }
            public override DbCommand CreateCommand() => (DbCommand)_proto.Clone();
        }

        /// <summary>True only when every table and column of this model exists.</summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection sic)
        {
            // This stub checks for this model's tables and columns in the SQLite file, where
            // SqlProviderServices checks whether the database itself exists on the server;
            // commandTimeout is ignored here.
            var c = (StandInConnection)connection;
            return WithOpen(c, () => Ddl.Sets(sic).All(es =>
            {
                var cols = Ddl.ExistingColumns(c, Ddl.Schema(es), Ddl.Table(es));
                return cols != null && es.ElementType.Properties.All(p => cols.Contains(p.Name));
            }));
        }

        /// <summary>Creates this model's missing tables and adds its missing columns; views stay as they are.</summary>
        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection sic)
        {
            // No database is created here: where SqlProviderServices creates the database and then
            // its schema, this stub only adds missing tables, missing columns and triggers to the
            // existing file and leaves views as they are.
            var c = (StandInConnection)connection;
            WithOpen(c, () =>
            {
                var sets = Ddl.Sets(sic).Where(es => !Ddl.IsView(c, Ddl.Schema(es), Ddl.Table(es)));
                foreach (var stmt in Ddl.Statements(sets, (s, t) => Ddl.ExistingColumns(c, s, t)).ToList()) c.Exec(stmt);
                return true;
            });
        }

        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection sic)
            => string.Join(";\n", Ddl.Statements(Ddl.Sets(sic), (s, t) => null)) + ";";

        static T WithOpen<T>(StandInConnection c, Func<T> f)
        {
            bool open = c.State == ConnectionState.Open;
            if (!open) c.Open();
            try { return f(); } finally { if (!open) c.Close(); }
        }
    }

    /// <summary>
    /// SQLite DDL from the store model. Columns carry no NOT NULL (both contexts write the shared tables with
    /// different columns). Store-generated columns are filled by triggers: identity Guid keys by a default,
    /// rowversion on insert and update, generated dates on insert, a column "UpdatedAt" on insert and update.
    /// </summary>
    static class Ddl
    {
        public static IEnumerable<EntitySet> Sets(StoreItemCollection sic) => sic.GetItems<EntityContainer>().SelectMany(ec => ec.BaseEntitySets.OfType<EntitySet>());
        public static string Schema(EntitySet es) => es.Schema ?? "dbo";
        public static string Table(EntitySet es) => es.Table ?? es.Name;

        /// <summary>null when the table does not exist.</summary>
        public static HashSet<string> ExistingColumns(StandInConnection c, string schema, string table)
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = c.Inner.CreateCommand())
            {
                cmd.CommandText = $"PRAGMA table_info([{schema}.{table}])";
                using (var r = cmd.ExecuteReader()) while (r.Read()) set.Add(r.GetString(1));
            }
            return set.Count == 0 ? null : set;
        }

        public static bool IsView(StandInConnection c, string schema, string table)
        {
            using (var cmd = c.Inner.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'view' AND name = @name";
                cmd.Parameters.Add(new SqliteParameter("@name", schema + "." + table));
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            }
        }

        const string NewGuid = "(lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-4' || substr(hex(randomblob(2)),2) || '-' || substr('89ab', 1 + (abs(random()) % 4), 1) || substr(hex(randomblob(2)),2) || '-' || hex(randomblob(6))))";
        const string Now = "strftime('%Y-%m-%d %H:%M:%f','now') || '0000'";

        static string Type(EdmProperty p) => p.TypeUsage.EdmType.Name.ToLowerInvariant();
        static string Affinity(string t)
        {
            if (t.Contains("char") || t.Contains("text") || t == "xml" || t == "uniqueidentifier") return "TEXT COLLATE NOCASE";
            if (t.Contains("date") || t == "time") return "TEXT";
            if (t == "bit" || t.EndsWith("int")) return "INTEGER";
            if (t == "float" || t == "real" || t == "decimal" || t == "numeric" || t.EndsWith("money")) return "DOUBLE";
            return "BLOB";
        }

        /// <summary>The value expression of a store-generated column, and whether updates renew it.</summary>
        static (string expr, bool onUpdate) Generated(EdmProperty p)
        {
            var t = Type(p);
            if (t == "rowversion" || t == "timestamp") return ("randomblob(8)", true);
            if (t.Contains("datetime") && (p.Name == "UpdatedAt" || p.IsStoreGeneratedComputed || p.IsStoreGeneratedIdentity))
                return (Now + (t == "datetimeoffset" ? " || '+00:00'" : ""), p.Name == "UpdatedAt");
            return (null, false);
        }

        public static IEnumerable<string> Statements(IEnumerable<EntitySet> sets, Func<string, string, HashSet<string>> existing)
        {
            foreach (var es in sets)
            {
                string s = Schema(es), t = Table(es), n = $"[{s}.{t}]";
                var keys = es.ElementType.KeyMembers.Cast<EdmProperty>().ToList();
                var cols = existing(s, t);
                if (cols == null)
                {
                    bool intKey = keys.Count == 1 && keys[0].IsStoreGeneratedIdentity && Affinity(Type(keys[0])) == "INTEGER";
                    var defs = es.ElementType.Properties.Select(p => intKey && p == keys[0] ? $"[{p.Name}] INTEGER PRIMARY KEY AUTOINCREMENT"
                        : $"[{p.Name}] {Affinity(Type(p))}" + (p.IsStoreGeneratedIdentity && Type(p) == "uniqueidentifier" ? " DEFAULT " + NewGuid : "")).ToList();
                    if (!intKey) defs.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(k => $"[{k.Name}]")) + ")");
                    yield return $"CREATE TABLE IF NOT EXISTS {n} (\n  " + string.Join(",\n  ", defs) + "\n)";
                }
                else
                    foreach (var p in es.ElementType.Properties.Where(p => !cols.Contains(p.Name)))
                        yield return $"ALTER TABLE {n} ADD COLUMN [{p.Name}] {Affinity(Type(p))}";
                foreach (var p in es.ElementType.Properties)
                {
                    var (expr, onUpdate) = Generated(p);
                    if (expr == null) continue;
                    yield return $"CREATE TRIGGER IF NOT EXISTS [{s}.{t}_{p.Name}_i] AFTER INSERT ON {n} FOR EACH ROW WHEN NEW.[{p.Name}] IS NULL " +
                                 $"BEGIN UPDATE {n} SET [{p.Name}] = {expr} WHERE rowid = NEW.rowid; END";
                    if (onUpdate)
                        yield return $"CREATE TRIGGER IF NOT EXISTS [{s}.{t}_{p.Name}_u] AFTER UPDATE ON {n} FOR EACH ROW " +
                                     $"BEGIN UPDATE {n} SET [{p.Name}] = {expr} WHERE rowid = NEW.rowid; END";
                }
            }
        }
    }
}
