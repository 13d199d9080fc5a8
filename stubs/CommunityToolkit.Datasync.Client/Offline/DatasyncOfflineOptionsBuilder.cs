// Stand-in for CommunityToolkit.Datasync.Client (not served here) with only the members the app calls:
// the HTTP client and the per-table endpoints an OfflineDbContext syncs with.
namespace CommunityToolkit.Datasync.Client.Offline
{
    public class DatasyncOfflineOptionsBuilder
    {
        /// <summary>
        /// One entry per synced entity set, keyed by the entity type's full name (the app rewrites the endpoints by reflection).
        /// </summary>
        private readonly Dictionary<string, EntityOfflineOptions> _entities;

        internal DatasyncOfflineOptionsBuilder(IEnumerable<Type> entityTypes)
        {
            _entities = entityTypes.ToDictionary(t => t.FullName, t => new EntityOfflineOptions(t));
        }

        internal HttpClient HttpClient { get; private set; }

        public DatasyncOfflineOptionsBuilder UseHttpClient(HttpClient httpClient)
        {
            HttpClient = httpClient;
            return this;
        }

        internal EntityOfflineOptions Entity(Type entityType)
        {
            return _entities.TryGetValue(entityType.FullName, out var entity)
                ? entity
                : throw new InvalidOperationException($"{entityType.Name} ist keine synchronisierte Tabelle dieses Kontexts.");
        }

        public class EntityOfflineOptions
        {
            internal EntityOfflineOptions(Type entityType)
            {
                EntityType = entityType;
                Endpoint = new Uri("/tables/" + entityType.Name.ToLowerInvariant(), UriKind.Relative);
            }

            internal Type EntityType { get; }

            /// <summary>
            /// The table's address, resolved against the HTTP client's base address.
            /// </summary>
            public Uri Endpoint { get; set; }
        }
    }
}
