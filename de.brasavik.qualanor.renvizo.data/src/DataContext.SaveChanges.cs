/*
 * Hooks every save on this Entity Framework context so that audit, version and soft-delete columns
 * are adjusted before the base save runs. Each of the three SaveChanges overloads runs the same
 * three passes in a fixed order. The revisioned pass goes first; it can turn deletes into no-ops
 * and pins the Deleted flag. The versioned pass then resets audit flags on updates that change
 * nothing else and always drops RowVersion from updates. The entity-base pass goes last and stamps
 * creation and modification user and time, resolving the user from a set user name or from the
 * current request's claims through GetUserId. Three private methods hold table and key settings
 * for single entities.
 */
using de.brasavik.qualanor.renvizo.data.Models;
using de.brasavik.qualanor.renvizo.data.Models.Auth;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;

namespace de.brasavik.qualanor.renvizo.data
{
    public partial class DataContext : DbContext
    {
        private void OnModelCreatingEntity_UserCreditsXUserCreditsByKundennummerAnwendungsrecht(EntityTypeConfiguration<UserCreditsXUserCreditsByKundennummerAnwendungsrecht> e)
        {
            e.ToTable("UserCreditsXUserCreditsByKundennummerAnwendungsrecht", "dbo");
            e.HasKey(a => a.ID);
        }
        private void OnModelCreatingEntity_WebfreimeldungMigration(EntityTypeConfiguration<WebfreimeldungMigration> e)
        {
            e.ToTable("WebfreimeldungMigration", "dbo");
            e.HasKey(x => x.Username);
            // DatabaseGeneratedOption.None means the database does not produce Username, so the
            // caller must set a non-null Username on each new row, since it is both the key and
            // required.
            e.Property(x => x.Username).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None).IsRequired();
        }
        private void OnModelCreatingEntity_WebfreimeldungAbholadresse(EntityTypeConfiguration<WebfreimeldungAbholadresse> e)
        {
            e.ToTable("WebfreimeldungAbholadresse", "dbo");
            e.HasKey(x => x.Id);
            // Id is not generated by the database either, so each new row must carry its Id before
            // it is saved.
            e.Property(x => x.Id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
        }

        public override int SaveChanges()
        {
            // Revisioned first: an entry it turns from Deleted into Unchanged is then skipped by
            // the two later passes, which only look at Added or Modified entries.
            Process_IRevisionedEntityBase();
            Process_IVersionedEntityBase();
            Process_IEntityBase();

            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync()
        {
            Process_IRevisionedEntityBase();
            Process_IVersionedEntityBase();
            Process_IEntityBase();

            // The base's parameterless overload would call the overload below and stamp again.
            return base.SaveChangesAsync(System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Runs the same three stamping passes as the other overloads before saving.
        /// </summary>
        public override Task<int> SaveChangesAsync(System.Threading.CancellationToken cancellationToken)
        {
            Process_IRevisionedEntityBase();
            Process_IVersionedEntityBase();
            Process_IEntityBase();

            return base.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// Stamps every Added or Modified IEntityBase entry with the local time from DateTime.Now
        /// and the resolved user; the creation pair is set only on insert, the modification pair on
        /// every insert and update.
        /// </summary>
        private void Process_IEntityBase()
        {
            // Uses the explicitly set user name first. Otherwise it takes the claims user id from
            // the current HTTP request, or "Anonymous" outside a request or for an identity without
            // a parseable id.
            string user = _username ?? (
                HttpContext.Current == null || HttpContext.Current.User == null
                ? "Anonymous"
                : GetUserId(HttpContext.Current.User.Identity)?.ToString() ?? "Anonymous"
                );

            foreach (var entry in
                ChangeTracker.Entries()
                .Where(x => x.Entity != null && x.Entity is IEntityBase)
                .Where(x => x.State == EntityState.Added || x.State == EntityState.Modified))
            {
                // Keeps DateCreated and UserCreated out of an UPDATE, so an edited entity cannot
                // overwrite its creation stamp even if those properties were changed in memory.
                entry.Property("DateCreated").IsModified = false;
                entry.Property("UserCreated").IsModified = false;
                // Example: a new entity saved during a request whose nameidentifier claim is a
                // Guid gets that Guid's string in both UserCreated and UserModified, with both
                // dates taken from DateTime.Now; a later edit changes only the Modified pair.
                if (entry.State == EntityState.Added)
                {
                    ((IEntityBase)entry.Entity).DateCreated = DateTime.Now;
                    ((IEntityBase)entry.Entity).UserCreated = user;
                }
                ((IEntityBase)entry.Entity).DateModified = DateTime.Now;
                ((IEntityBase)entry.Entity).UserModified = user;
            }
        }

        /// <summary>
        /// For Modified IVersionedEntityBase entries, checks whether anything besides the four
        /// audit columns and RowVersion changed, and on each of them removes RowVersion from the
        /// modified properties so an update never writes it.
        /// </summary>
        private void Process_IVersionedEntityBase()
        {
            string user = _username ?? (
                HttpContext.Current == null || HttpContext.Current.User == null
                ? "Anonymous"
                : GetUserId(HttpContext.Current.User.Identity)?.ToString() ?? "Anonymous"
                );

            foreach (var entry in
                ChangeTracker.Entries()
                .Where(x => x.Entity != null && x.Entity is IVersionedEntityBase)
                .Where(x => x.State == EntityState.Modified))
            {
                // Reads the modified property names from the underlying ObjectStateEntry and
                // counts those outside the five bookkeeping names. Example: modified
                // {DateModified, RowVersion} counts 0, so the four audit flags below are reset;
                // modified {a data property, DateModified} counts 1 and leaves them as they are.
                if (((IObjectContextAdapter)this).ObjectContext.ObjectStateManager.GetObjectStateEntry(entry.Entity).GetModifiedProperties().Count(e => e != "DateCreated" && e != "UserCreated" && e != "DateModified" && e != "UserModified" && e != "RowVersion") < 1)
                {
                    entry.Property("DateCreated").IsModified = false;
                    entry.Property("UserCreated").IsModified = false;
                    entry.Property("DateModified").IsModified = false;
                    entry.Property("UserModified").IsModified = false;
                }
                entry.Property("RowVersion").IsModified = false;
            }
        }

        /// <summary>
        /// Handles IRevisionedEntityBase entries in any state: it can cancel deletes and keeps the
        /// Deleted column out of ordinary updates.
        /// </summary>
        private void Process_IRevisionedEntityBase()
        {
            string user = _username ?? (
                HttpContext.Current == null || HttpContext.Current.User == null
                ? "Anonymous"
                : GetUserId(HttpContext.Current.User.Identity)?.ToString() ?? "Anonymous"
                );

            foreach (var entry in
                ChangeTracker.Entries()
                .Where(x => x.Entity != null && x.Entity is IRevisionedEntityBase))
            {
                // A delete of a row whose database value is already Deleted, or that no longer
                // exists, is dropped. GetDatabaseValues queries the database once per entry and
                // returns null if the row no longer exists.
                if (entry.State == EntityState.Deleted && ((bool?)entry.GetDatabaseValues()?["Deleted"] ?? true))
                {
                    // Unchanged means no DELETE is sent for this entity, while the object stays
                    // tracked by the context.
                    entry.State = EntityState.Unchanged;
                }

                // A Deleted entry whose database Deleted value is false keeps its state and
                // reaches the base save as a delete. For Modified entries the Deleted flag is
                // excluded from the update; because this runs before the versioned pass, a change
                // to Deleted alone is then also not counted there as a data change.
                if (entry.State == EntityState.Modified)
                {
                    entry.Property("Deleted").IsModified = false;
                }
            }
        }

        /// <summary>
        /// Returns the Guid in the identity's nameidentifier claim, or null when the identity is
        /// null or not a ClaimsIdentity, has no such claim, or the claim value is not a Guid.
        /// SingleOrDefault throws InvalidOperationException if the identity carries more than one
        /// nameidentifier claim. Example: a claim value "abc" fails TryParse, so the callers above
        /// fall back to "Anonymous".
        /// </summary>
        public Guid? GetUserId(System.Security.Principal.IIdentity identity)
        {
            var claimsIdentity = identity as ClaimsIdentity;
            if (claimsIdentity == null)
                return null;
            Guid result;
            if (!Guid.TryParse(claimsIdentity.Claims.SingleOrDefault(claim => claim.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier")?.Value, out result))
                return null;
            return result;
        }

    }
}
