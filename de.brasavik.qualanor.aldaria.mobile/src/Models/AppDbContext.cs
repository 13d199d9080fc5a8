/*
 * Sets up three Entity Framework Core contexts, each on its own SQLite file in the app data
 * directory. AppDbContext (syncstore2.db) holds outgoing message records and lookup tables and
 * syncs them with the service. UserSpecificAppDbContext (usersyncstore2.db) only pulls
 * KundeKonfiguration and AbholadresseKonfiguration. OldDbContext opens syncstore.db through the
 * Old* types, stores its dates as Unix seconds and can delete that file. Both offline contexts
 * send requests through the HttpClient named WithAuth and strip a leading slash from each table
 * endpoint; AppDbContext.SynchronizeAsync picks what to push and pull through the IMessage and
 * IReadTable marker interfaces.
 */
using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.Reflection;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public partial class AppDbContext : OfflineDbContext
    {
        /// <summary>
        /// Used only in OnDatasyncInitialization, to create the WithAuth client.
        /// </summary>
        private readonly IHttpClientFactory httpClientFactory;
        /// <summary>
        /// Receives the app version after a SynchronizeAsync in which both push and pull succeeded.
        /// </summary>
        private readonly global::qualanor.aldariaMaui.Services.GlobalData globalData;
        public AppDbContext(IHttpClientFactory httpClientFactory, global::qualanor.aldariaMaui.Services.GlobalData globalData)
            : base()
        {
            this.httpClientFactory = httpClientFactory;
            this.globalData = globalData;
        }

        /// <summary>
        /// Seriennummer and Artikel implement IReadTable, and that is what puts them in the pull of
        /// SynchronizeAsync.
        /// </summary>
        public DbSet<Seriennummer> Seriennummer => Set<Seriennummer>();
        public DbSet<Artikel> Artikel => Set<Artikel>();

        public DbSet<ArtikelKonfiguration> ArtikelKonfiguration => Set<ArtikelKonfiguration>();

        /// <summary>
        /// LandKonfiguration is pulled for the same reason: it implements IReadTable.
        /// </summary>
        public DbSet<LandKonfiguration> LandKonfiguration => Set<LandKonfiguration>();

        /// <summary>
        /// FreimeldungMessage, MaterialverbrauchMessage and LogoutMessage implement IMessage, so
        /// SynchronizeAsync pushes them. A type joins the push only through that interface, not
        /// through having a DbSet here.
        /// </summary>
        public DbSet<FreimeldungMessage> FreimeldungMessage => Set<FreimeldungMessage>();
        public DbSet<MaterialverbrauchMessage> MaterialverbrauchMessage => Set<MaterialverbrauchMessage>();
        public DbSet<SpuleStandortMessage> SpuleStandortMessage => Set<SpuleStandortMessage>();
        public DbSet<LogoutMessage> LogoutMessage => Set<LogoutMessage>();
        public DbSet<ProjektSpuleAddMessage> ProjektSpuleAddMessage => Set<ProjektSpuleAddMessage>();
        public DbSet<ProjektSpuleDeleteMessage> ProjektSpuleDeleteMessage => Set<ProjektSpuleDeleteMessage>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Uses a different file from OldDbContext's syncstore.db and
            // UserSpecificAppDbContext's usersyncstore2.db, so the three contexts never share a
            // database.
            var path = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "syncstore2.db");
            optionsBuilder.UseSqlite($"Filename={path}");

            base.OnConfiguring(optionsBuilder);
        }
        /// <summary>
        /// The toolkit calls this with its options builder, and the rewrite below changes every
        /// endpoint held in the builder's private _entities dictionary.
        /// </summary>
        protected override void OnDatasyncInitialization(DatasyncOfflineOptionsBuilder optionsBuilder)
        {
            // Every push and pull of this context goes through the HttpClient registered under the
            // name WithAuth.
            optionsBuilder.UseHttpClient(httpClientFactory.CreateClient("WithAuth"));

            // Remove leading slashes from endpoint URLs
            var entities = typeof(DatasyncOfflineOptionsBuilder)
    .GetField("_entities", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
    .GetValue(optionsBuilder) as Dictionary<string, DatasyncOfflineOptionsBuilder.EntityOfflineOptions>;

            // The as-cast yields null if _entities holds some other type, and then every endpoint
            // keeps its leading slash.
            if (entities != null)
            {
                foreach (var entity in entities)
                {
                    // A relative URI starting with '/' replaces the whole path of the client's
                    // base address, while one without it is appended to a base ending in '/'. With
                    // base path api/, /items resolves to /items on the host, but items resolves to
                    // /api/items.
                    if (entity.Value.Endpoint.OriginalString.StartsWith('/'))
                    {
                        // OriginalString[1..] drops only the first character, so //items becomes
                        // /items; the result is again a relative Uri.
                        entity.Value.Endpoint = new Uri(entity.Value.Endpoint.OriginalString[1..], UriKind.Relative);
                    }
                }
            }
        }

        /// <summary>
        /// The synced Seriennummer range that holds the drum number, or null. Numbers of one range have the same
        /// length, so they compare as text the same way as numbers.
        /// </summary>
        public Task<Seriennummer> FindSeriennummerAsync(string spulennummer) =>
            Seriennummer
                .Where(x => x.SpulenNrVon.Length == spulennummer.Length && string.Compare(x.SpulenNrVon, spulennummer) <= 0 && string.Compare(x.SpulenNrBis, spulennummer) >= 0)
                .FirstOrDefaultAsync();

        /// <summary>
        /// Builds the push and pull lists by reflection and pushes pending message records first.
        /// It then pulls the read tables whether or not the push succeeded, and records the sync
        /// only if both steps did. The token is passed to both calls.
        /// </summary>
        public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
        {
            // Only types in the assembly that contains this code are found, so a message or
            // read-table class defined in another assembly is not synced.
            var types = Assembly.GetExecutingAssembly().GetTypes();
            // IsClass keeps interfaces that extend IMessage out of the list.
            var messagetypes = types.Where(t => t.GetInterfaces().Contains(typeof(IMessage)) && t.IsClass).ToList();
            var readtables = types.Where(t => t.GetInterfaces().Contains(typeof(IReadTable)) && t.IsClass).ToList();
            
            PushResult pushresult = await this.PushAsync(messagetypes, cancellationToken);
            if (!pushresult.IsSuccessful)
            {
                foreach(var f in pushresult.FailedRequests)
                {
                }
            }

            // Runs even after a failed push, so server data still arrives.
            PullResult pullresult = await this.PullAsync(readtables, cancellationToken);

            if (!pullresult.IsSuccessful)
            {
                foreach (var f in pullresult.FailedRequests)
                {
                }
            }
            // The version is recorded only when push and pull succeeded, so a failed sync is run
            // again at the next login.
            if (pushresult.IsSuccessful && pullresult.IsSuccessful)
            {
                globalData.LastSyncedVersion = Microsoft.Maui.ApplicationModel.AppInfo.Version;
                globalData.SaveProperties();
            }
        }
        
        // these interfaces need to be declared, to we can optimize the work of datasync in the synchronization process
        public interface IMessage
        {
            /// <summary>
            /// Every IMessage type has to expose a SigningKey string.
            /// </summary>
            public string SigningKey { get; set; }
        }

        /// <summary>
        /// An empty marker: implementing it is all a class needs for SynchronizeAsync to pull it.
        /// </summary>
        public interface IReadTable
        {
        }
    }

    /// <summary>
    /// A plain DbContext without Datasync: it works on syncstore.db locally and has no sync method.
    /// </summary>
    public class OldDbContext : DbContext
    {
        /// <summary>
        /// Shared by OnConfiguring and RemoveDB, so the file that gets deleted is the one this
        /// context opens.
        /// </summary>
        private const string DbName = "syncstore.db";

        public DbSet<OldFreimeldungMessage> FreimeldungMessage => Set<OldFreimeldungMessage>();
        public DbSet<OldMaterialverbrauchMessage> MaterialverbrauchMessage => Set<OldMaterialverbrauchMessage>();
        public DbSet<OldSpuleStandortMessage> SpuleStandortMessage => Set<OldSpuleStandortMessage>();
        public DbSet<OldLogoutMessage> LogoutMessage => Set<OldLogoutMessage>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Stores DateTime as whole Unix seconds. new DateTimeOffset(v) treats Local and
            // Unspecified values as local time, and reading returns UTC clock time with Kind
            // Unspecified. At UTC+2, 10:00:30.7 local is written as the seconds of 08:00:30 UTC
            // and read back as 08:00:30.
            var dateTimeConverter = new ValueConverter<DateTime, long>(
            v => new DateTimeOffset(v).ToUnixTimeSeconds(),
            v => DateTimeOffset.FromUnixTimeSeconds(v).DateTime);

            // Reads values back with offset zero and without fractions, so 12:00:45.9+02:00
            // returns as 10:00:45+00:00, the same instant to the second.
            var dateTimeOffsetConverter = new ValueConverter<DateTimeOffset, long>(
            v => v.ToUnixTimeSeconds(),
            v => DateTimeOffset.FromUnixTimeSeconds(v));

            // Each mapped entity type gets the converters on nullable and non-nullable properties
            // alike; EF Core passes no null to a converter, so null stays null.
            foreach (var entityType in modelBuilder.Model.GetEntityTypes())
            {
                // Handle DateTimeOffset properties
                var dateTimeOffsetProperties = entityType.ClrType.GetProperties()
                    .Where(p => p.PropertyType == typeof(DateTimeOffset) || p.PropertyType == typeof(DateTimeOffset?));

                foreach (var property in dateTimeOffsetProperties)
                {
                    modelBuilder.Entity(entityType.Name)
                        .Property(property.Name)
                        .HasConversion(dateTimeOffsetConverter);
                }

                // Handle DateTime properties
                var dateTimeProperties = entityType.ClrType.GetProperties()
                    .Where(p => p.PropertyType == typeof(DateTime) || p.PropertyType == typeof(DateTime?));

                foreach (var property in dateTimeProperties)
                {
                    modelBuilder.Entity(entityType.Name)
                        .Property(property.Name)
                        .HasConversion(dateTimeConverter);
                }
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            var path = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, DbName);
            // Pooling=false makes Microsoft.Data.Sqlite release the file when a connection closes,
            // so no pooled connection still holds syncstore.db when RemoveDB deletes it.
            optionsBuilder.UseSqlite($"Filename={path};Pooling=false");
            base.OnConfiguring(optionsBuilder);
        }

        /// <summary>
        /// Does nothing when the file is missing. It does not close this context's connections, so
        /// call it once the context is done with the file.
        /// </summary>
        internal void RemoveDB()
        {
            var path = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, DbName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }

    public class UserSpecificAppDbContext : OfflineDbContext
    {
        private readonly IHttpClientFactory httpClientFactory;
        public UserSpecificAppDbContext(IHttpClientFactory httpClientFactory)
            : base()
        {
            this.httpClientFactory = httpClientFactory;
        }

        public DbSet<AbholadresseKonfiguration> AbholadresseKonfiguration => Set<AbholadresseKonfiguration>();
        public DbSet<KundeKonfiguration> KundeKonfiguration => Set<KundeKonfiguration>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            var path = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "usersyncstore2.db");
            optionsBuilder.UseSqlite($"Filename={path};Pooling=false");

            base.OnConfiguring(optionsBuilder);
        }
        /// <summary>
        /// Uses the same client and the same endpoint rewrite as
        /// AppDbContext.OnDatasyncInitialization; a change to one should be made to both.
        /// </summary>
        protected override void OnDatasyncInitialization(DatasyncOfflineOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseHttpClient(httpClientFactory.CreateClient("WithAuth"));

            // Remove leading slashes from endpoint URLs
            var entities = typeof(DatasyncOfflineOptionsBuilder)
    .GetField("_entities", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
    .GetValue(optionsBuilder) as Dictionary<string, DatasyncOfflineOptionsBuilder.EntityOfflineOptions>;

            if (entities != null)
            {
                foreach (var entity in entities)
                {
                    if (entity.Value.Endpoint.OriginalString.StartsWith('/'))
                    {
                        entity.Value.Endpoint = new Uri(entity.Value.Endpoint.OriginalString[1..], UriKind.Relative);
                    }
                }
            }
        }

        public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
        {
            // Neither type implements IReadTable, so both are listed by hand; this method pushes
            // nothing.
            PullResult pullresult = await this.PullAsync([typeof(KundeKonfiguration), typeof(AbholadresseKonfiguration)], cancellationToken);

            if (!pullresult.IsSuccessful)
            {
                foreach (var f in pullresult.FailedRequests)
                {
                }
            }
        }


    }
}
