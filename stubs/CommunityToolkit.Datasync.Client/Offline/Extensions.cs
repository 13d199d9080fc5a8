// Stand-in for CommunityToolkit.Datasync.Client (not served here) with only the members the app calls:
// push and pull on a whole OfflineDbContext or on one of its entity sets.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace CommunityToolkit.Datasync.Client.Offline
{
    public static class Extensions
    {
        public static Task<PushResult> PushAsync(this OfflineDbContext context, IEnumerable<Type> entityTypes, CancellationToken cancellationToken = default)
            => context.PushTablesAsync(entityTypes, cancellationToken);

        public static Task<PullResult> PullAsync(this OfflineDbContext context, IEnumerable<Type> entityTypes, CancellationToken cancellationToken = default)
            => context.PullTablesAsync(entityTypes, cancellationToken);

        public static Task<PushResult> PushAsync<TEntity>(this DbSet<TEntity> set, CancellationToken cancellationToken = default) where TEntity : class
            => Context(set).PushTablesAsync([typeof(TEntity)], cancellationToken);

        public static Task<PullResult> PullAsync<TEntity>(this DbSet<TEntity> set, CancellationToken cancellationToken = default) where TEntity : class
            => Context(set).PullTablesAsync([typeof(TEntity)], cancellationToken);

        private static OfflineDbContext Context<TEntity>(DbSet<TEntity> set) where TEntity : class
            => (OfflineDbContext)set.GetService<ICurrentDbContext>().Context;
    }
}
