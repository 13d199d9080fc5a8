// Stand-in for CommunityToolkit.Datasync.Client (not served here) with only the members the app calls:
// an EF Core context that queues the saved changes of its synced sets and pushes/pulls them over HTTP.
using System.Globalization;
using System.Net.Http.Headers;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;

namespace CommunityToolkit.Datasync.Client.Offline
{
    public abstract class OfflineDbContext : DbContext
    {
        private const int PageSize = 1000;
        private List<Type> _syncedTypes;
        private DatasyncOfflineOptionsBuilder _options;

        protected OfflineDbContext()
        {
        }

        /// <summary>
        /// The operations saved but not yet pushed; an accepted push removes them.
        /// </summary>
        public DbSet<DatasyncOperation> DatasyncOperationsQueue => Set<DatasyncOperation>();

        /// <summary>
        /// Called once, on the first push or pull of this context.
        /// </summary>
        protected virtual void OnDatasyncInitialization(DatasyncOfflineOptionsBuilder optionsBuilder)
        {
        }

        /// <summary>
        /// Adds the operations queue and the pull deltas to the context's SQLite file.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<DatasyncOperation>().ToTable("DatasyncOperationsQueue").Property(o => o.Id).ValueGeneratedNever();
            modelBuilder.Entity<DatasyncDeltaToken>().ToTable("DatasyncDeltaTokens");
        }

        /// <summary>
        /// The entity types of the context's DbSet properties that carry the sync columns (Id, UpdatedAt, Version).
        /// </summary>
        private List<Type> SyncedTypes => _syncedTypes ??= GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
            .Select(p => p.PropertyType.GetGenericArguments()[0])
            .Where(t => t.GetProperty("Id")?.PropertyType == typeof(string) && t.GetProperty("UpdatedAt")?.PropertyType == typeof(DateTimeOffset?)
                && t.GetProperty("Version") != null)
            .Distinct().ToList();

        private DatasyncOfflineOptionsBuilder Options
        {
            get
            {
                if (_options == null)
                {
                    var options = new DatasyncOfflineOptionsBuilder(SyncedTypes);
                    OnDatasyncInitialization(options);
                    _options = options;
                }
                return _options;
            }
        }

        private HttpClient Client => Options.HttpClient ?? throw new InvalidOperationException("OnDatasyncInitialization hat keinen HttpClient gesetzt (UseHttpClient).");

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            QueueOperations();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            QueueOperations();
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        /// <summary>
        /// Records every added, modified or deleted row of a synced set, in order, with its content at this moment.
        /// </summary>
        private void QueueOperations()
        {
            var entries = ChangeTracker.Entries()
                .Where(e => e.State is EntityState.Added or EntityState.Modified or EntityState.Deleted && SyncedTypes.Contains(e.Metadata.ClrType))
                .ToList();
            if (entries.Count == 0)
            {
                return;
            }
            long next = (Set<DatasyncOperation>().Max(o => (long?)o.Id) ?? 0) + 1;
            foreach (var entry in entries)
            {
                Set<DatasyncOperation>().Add(new DatasyncOperation
                {
                    Id = next++,
                    EntityType = entry.Metadata.ClrType.FullName,
                    Kind = entry.State,
                    ItemId = (string)entry.Property("Id").CurrentValue,
                    Item = entry.State == EntityState.Deleted ? null : DatasyncJson.Serialize(entry.Entity)
                });
            }
        }

        /// <summary>
        /// Sends the queued operations of the given types in queue order. An accepted one leaves the queue and its local row
        /// takes the service's answer; a refused one (4xx/5xx) stays queued and is listed in the result.
        /// </summary>
        internal async Task<PushResult> PushTablesAsync(IEnumerable<Type> entityTypes, CancellationToken cancellationToken)
        {
            var entities = entityTypes.Select(Options.Entity).ToDictionary(e => e.EntityType.FullName);
            await SaveUnsavedChangesAsync(cancellationToken);
            var names = entities.Keys.ToList();
            var operations = await Set<DatasyncOperation>().Where(o => names.Contains(o.EntityType)).OrderBy(o => o.Id).ToListAsync(cancellationToken);
            var result = new PushResult();
            foreach (var operation in operations)
            {
                var entity = entities[operation.EntityType];
                string endpoint = entity.Endpoint.OriginalString.TrimEnd('/');
                var request = operation.Kind switch
                {
                    EntityState.Added => new HttpRequestMessage(HttpMethod.Post, endpoint),
                    EntityState.Modified => new HttpRequestMessage(HttpMethod.Patch, endpoint + "/" + Uri.EscapeDataString(operation.ItemId)),
                    _ => new HttpRequestMessage(HttpMethod.Delete, endpoint + "/" + Uri.EscapeDataString(operation.ItemId))
                };
                if (operation.Item != null)
                {
                    request.Content = new StringContent(operation.Item, new MediaTypeHeaderValue("application/json"));
                }
                var response = await Client.SendAsync(request, cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    result.Failed[operation.ItemId] = response;
                    continue;
                }
                string answer = await response.Content.ReadAsStringAsync(cancellationToken);
                response.Dispose();
                if (operation.Kind != EntityState.Deleted && answer.TrimStart().StartsWith('{')
                    && await FindAsync(entity.EntityType, [operation.ItemId], cancellationToken) is object local)
                {
                    DatasyncJson.Populate(DatasyncJson.ParseObject(answer), local);
                }
                Remove(operation);
                await base.SaveChangesAsync(true, cancellationToken);
            }
            return result;
        }

        /// <summary>
        /// Reads, page by page, the rows of each given table changed since its last pull (deleted ones included), writes them into
        /// the local set (deleted ones removed) and keeps the newest updatedAt as the table's next delta.
        /// </summary>
        internal async Task<PullResult> PullTablesAsync(IEnumerable<Type> entityTypes, CancellationToken cancellationToken)
        {
            var tables = entityTypes.Select(Options.Entity).ToList();
            await SaveUnsavedChangesAsync(cancellationToken);
            var result = new PullResult();
            foreach (var entity in tables)
            {
                string endpoint = entity.Endpoint.OriginalString;
                var token = await Set<DatasyncDeltaToken>().FindAsync([entity.EntityType.FullName], cancellationToken);
                var delta = token?.Value ?? DateTimeOffset.UnixEpoch;
                var newest = delta;
                string filter = Uri.EscapeDataString($"(updatedAt gt datetimeoffset'{delta.ToString("o", CultureInfo.InvariantCulture)}')");
                bool complete = false;
                for (int skip = 0; !complete; skip += PageSize)
                {
                    string query = $"?$filter={filter}&$orderby=updatedAt&$skip={skip}&$top={PageSize}&__includedeleted=true";
                    var response = await Client.GetAsync(new Uri(endpoint + query, UriKind.RelativeOrAbsolute), cancellationToken);
                    if (!response.IsSuccessStatusCode)
                    {
                        result.Failed[endpoint] = response;
                        break;
                    }
                    var rows = DatasyncJson.ParseArray(await response.Content.ReadAsStringAsync(cancellationToken));
                    response.Dispose();
                    foreach (JObject row in rows)
                    {
                        var local = await FindAsync(entity.EntityType, [(string)row["id"]], cancellationToken);
                        if ((bool?)row["deleted"] == true)
                        {
                            if (local != null)
                            {
                                Remove(local);
                            }
                        }
                        else if (local != null)
                        {
                            DatasyncJson.Populate(row, local);
                        }
                        else
                        {
                            Add(row.ToObject(entity.EntityType, DatasyncJson.Serializer));
                        }
                        var updatedAt = row["updatedAt"]?.ToObject<DateTimeOffset?>(DatasyncJson.Serializer);
                        if (updatedAt > newest)
                        {
                            newest = updatedAt.Value;
                        }
                    }
                    complete = rows.Count < PageSize;
                    if (complete)
                    {
                        if (token == null)
                        {
                            Add(token = new DatasyncDeltaToken { Id = entity.EntityType.FullName });
                        }
                        token.Value = newest;
                    }
                    await base.SaveChangesAsync(true, cancellationToken);
                }
            }
            return result;
        }

        /// <summary>
        /// Changes added but not yet saved are saved (and queued) first, so that the sync's own saves do not store them unqueued.
        /// </summary>
        private async Task SaveUnsavedChangesAsync(CancellationToken cancellationToken)
        {
            if (ChangeTracker.HasChanges())
            {
                await SaveChangesAsync(cancellationToken);
            }
        }
    }

    public class DatasyncOperation
    {
        public long Id { get; set; }
        /// <summary>
        /// The full name of the row's entity type.
        /// </summary>
        public string EntityType { get; set; }
        public EntityState Kind { get; set; }
        public string ItemId { get; set; }
        public string Item { get; set; }
    }

    internal class DatasyncDeltaToken
    {
        public string Id { get; set; }
        public DateTimeOffset Value { get; set; }
    }
}
