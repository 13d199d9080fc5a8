/*
 * Maps the service's entity classes to SQL Server tables through Entity Framework 6 and stamps
 * audit fields on every save. Constructors take either a connection name or string, which
 * GetConnection turns into a SqlClient connection that the context owns, or an existing connection
 * that stays with the caller, and they may carry a fixed user name. OnModelCreating passes each
 * entity's configuration to its own helper, which puts User in the auth schema, UserCredits in dbo
 * and the rest in mobile. Each of the three save overrides first runs process_IEntityBase, which
 * writes dates and a user onto added or modified IEntityBase entries, taking the user from the
 * constructor or else from the current HTTP request's claims through GetUserId.
 */
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace de.brasavik.qualanor.aldaria.mobile.service.data
{
    public class DataContext : DbContext
    {
        /// <summary>
        /// User name written into the audit fields. Only the two-argument constructors set it, and
        /// null means the user is looked up from the HTTP context again at each save.
        /// </summary>
        private string _username = null;

        /// <summary>
        /// Leaves the connection to Entity Framework's conventions and the lazy-loading and proxy
        /// flags at their defaults, and keeps _username null.
        /// </summary>
        public DataContext() : base()
        {
        }

        /// <summary>
        /// Passes a null user, so saves through this context are stamped with the HTTP user or
        /// "Anonymous".
        /// </summary>
        public DataContext(string nameOrConnectionString) : this (nameOrConnectionString, username: null)
        {
        }

        /// <summary>
        /// Passes a null user on to the overload below. The caller keeps ownership of the
        /// connection.
        /// </summary>
        public DataContext(DbConnection connection) : this(connection, username: null)
        {
            this.Configuration.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// contextOwnsConnection is true because GetConnection creates the connection here, so
        /// disposing the context also disposes it.
        /// </summary>
        public DataContext(string nameOrConnectionString, string username) : base (GetConnection(nameOrConnectionString), contextOwnsConnection: true)
        {
            this.Configuration.LazyLoadingEnabled = true;
            this.Configuration.ProxyCreationEnabled = true;
            this._username = username;
        }

        /// <summary>
        /// contextOwnsConnection is false, so the caller must keep the connection open long enough
        /// and dispose it after the context.
        /// </summary>
        public DataContext(DbConnection connection, string username) : base(connection, contextOwnsConnection: false)
        {
            this.Configuration.LazyLoadingEnabled = true;
            this.Configuration.ProxyCreationEnabled = true;
            this._username = username;
        }

        /// <summary>
        /// The argument is first looked up as a name in the configuration's connectionStrings
        /// section. If it is found, that entry's string is used, so "MainDb" yields whatever MainDb
        /// holds. Otherwise the argument is taken as the connection string itself, so
        /// "Server=a;Database=b" is used verbatim.
        /// </summary>
        private static DbConnection GetConnection(string nameOrConnectionString)
        {
            var cnStr = ConfigurationManager.ConnectionStrings[nameOrConnectionString];
            // The provider is always SqlClient, whatever provider name the configuration entry
            // declares.
            var factory = DbProviderFactories.GetFactory("System.Data.SqlClient");
            var connection = factory.CreateConnection();
            connection.ConnectionString = cnStr != null ? cnStr.ConnectionString : nameOrConnectionString;
            return connection;
        }

        /// <summary>
        /// Each set below has its table, key and column rules set in the matching
        /// OnModelCreatingEntity_ helper.
        /// </summary>
        public DbSet<User> User { get; set; }

        public DbSet<UserDetails> UserDetails { get; set; }

        public DbSet<UserCredits> UserCredits { get; set; }

        public DbSet<Seriennummer> Seriennummer { get; set; }

        public DbSet<Artikel> Artikel { get; set; }

        public DbSet<Spulenlieferung> Spulenlieferung { get; set; }

        public DbSet<AbholadresseKonfiguration> AbholadresseKonfiguration { get; set; }

        public DbSet<LandKonfiguration> LandKonfiguration { get; set; }

        public DbSet<Postleitzahl> Postleitzahl { get; set; }

        public DbSet<KundeKonfiguration> KundeKonfiguration { get; set; }

        public DbSet<ProjektKonfiguration> ProjektKonfiguration { get; set; }

        public DbSet<FreimeldungMessage> FreimeldungMessage { get; set; }

        public DbSet<ArtikelKonfiguration> ArtikelKonfiguration { get; set; }

        public DbSet<MaterialverbrauchMessage> MaterialverbrauchMessage { get; set; }

        public DbSet<Projekt> Projekt { get; set; }

        public DbSet<ProjektSpule> ProjektSpule { get; set; }

        public DbSet<ProjektSpuleDeleteMessage> ProjektSpuleDeleteMessage { get; set; }

        public DbSet<ProjektSpuleAddMessage> ProjektSpuleAddMessage { get; set; }

        public DbSet<SpuleStandortMessage> SpuleStandortMessage { get; set; }

        public DbSet<UserPublicKey> UserPublicKey { get; set; }

        public DbSet<LogoutMessage> LogoutMessage { get; set; }

        /// <summary>
        /// Each helper gets the EntityTypeConfiguration for one entity. Adding an entity means
        /// adding a DbSet, a helper and a call here.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            OnModelCreatingEntity_User(modelBuilder.Entity<User>());
            OnModelCreatingEntity_UserDetails(modelBuilder.Entity<UserDetails>());
            OnModelCreatingEntity_UserCredits(modelBuilder.Entity<UserCredits>());
            OnModelCreatingEntity_Seriennummer(modelBuilder.Entity<Seriennummer>());
            OnModelCreatingEntity_Artikel(modelBuilder.Entity<Artikel>());
            OnModelCreatingEntity_Spulenlieferung(modelBuilder.Entity<Spulenlieferung>());
            OnModelCreatingEntity_AbholadresseKonfiguration(modelBuilder.Entity<AbholadresseKonfiguration>());
            OnModelCreatingEntity_LandKonfiguration(modelBuilder.Entity<LandKonfiguration>());
            OnModelCreatingEntity_Postleitzahl(modelBuilder.Entity<Postleitzahl>());
            OnModelCreatingEntity_KundeKonfiguration(modelBuilder.Entity<KundeKonfiguration>());
            OnModelCreatingEntity_ProjektKonfiguration(modelBuilder.Entity<ProjektKonfiguration>());
            OnModelCreatingEntity_FreimeldungMessage(modelBuilder.Entity<FreimeldungMessage>());
            OnModelCreatingEntity_ArtikelKonfiguration(modelBuilder.Entity<ArtikelKonfiguration>());
            OnModelCreatingEntity_MaterialverbrauchMessage(modelBuilder.Entity<MaterialverbrauchMessage>());
            OnModelCreatingEntity_Projekt(modelBuilder.Entity<Projekt>());
            OnModelCreatingEntity_ProjektSpule(modelBuilder.Entity<ProjektSpule>());
            OnModelCreatingEntity_ProjektSpuleDeleteMessage(modelBuilder.Entity<ProjektSpuleDeleteMessage>());
            OnModelCreatingEntity_ProjektSpuleAddMessage(modelBuilder.Entity<ProjektSpuleAddMessage>());
            OnModelCreatingEntity_SpuleStandortMessage(modelBuilder.Entity<SpuleStandortMessage>());
            OnModelCreatingEntity_UserPublicKey(modelBuilder.Entity<UserPublicKey>());
            OnModelCreatingEntity_LogoutMessage(modelBuilder.Entity<LogoutMessage>());

            // Removing the pluralising table name convention
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }

#region ModelEntitiyConfigurations

        private void OnModelCreatingEntity_User(EntityTypeConfiguration<User> e)
        {
            // Required properties become NOT NULL columns, and HasMaxLength(255) limits them to
            // 255 characters. Properties without IsRequired or IsOptional keep the nullability of
            // their CLR type.
            e.ToTable("User", "auth");
            // SID is the store-generated identity key, and UserCredits.User_SID points to it.
            e.HasKey(a => a.SID);
            e.Property(a => a.SID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
            e.Property(a => a.Username).IsRequired().HasMaxLength(255);
            e.Property(a => a.EMail).IsRequired().HasMaxLength(255);
            e.Property(a => a.Password).IsOptional().HasMaxLength(255);
            e.Property(a => a.PasswordSalt).IsOptional().HasMaxLength(255);
            e.Property(a => a.Status).IsRequired().HasMaxLength(255);
            e.Property(a => a.ResetToken).HasMaxLength(512);
            e.Property(a => a.InvitedRegistrationToken).HasMaxLength(512);
            // Configured with conventions only; the call just makes the mapping explicit.
            e.Property(a => a.PasswordChange);
        }

        private void OnModelCreatingEntity_UserDetails(EntityTypeConfiguration<UserDetails> e)
        {
            e.ToTable("aldaRia_UserDetails", "mobile");
            // The key is User_SID, not an Id column, and no store-generated option is set here.
            e.HasKey(a => a.User_SID);
        }

        private void OnModelCreatingEntity_UserCredits(EntityTypeConfiguration<UserCredits> e)
        {
            e.ToTable("UserCredits", "dbo");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
            // A required relationship: every credit row needs a User, and Entity Framework 6 turns
            // on cascade delete for required one-to-many relationships by convention.
            e.HasRequired(x => x.User).WithMany(x => x.UserCredits).HasForeignKey(x => x.User_SID);
        }

        private void OnModelCreatingEntity_Seriennummer(EntityTypeConfiguration<Seriennummer> e)
        {
            e.ToTable("aldaRia_Seriennummer", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_Artikel(EntityTypeConfiguration<Artikel> e)
        {
            e.ToTable("aldaRia_Artikel", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_Spulenlieferung(EntityTypeConfiguration<Spulenlieferung> e)
        {
            e.ToTable("aldaRia_Spulenlieferung", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_AbholadresseKonfiguration(EntityTypeConfiguration<AbholadresseKonfiguration> e)
        {
            e.ToTable("aldaRia_AbholadresseKonfiguration", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_LandKonfiguration(EntityTypeConfiguration<LandKonfiguration> e)
        {
            e.ToTable("aldaRia_LandKonfiguration", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_Postleitzahl(EntityTypeConfiguration<Postleitzahl> e)
        {
            e.ToTable("aldaRia_Postleitzahl", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_KundeKonfiguration(EntityTypeConfiguration<KundeKonfiguration> e)
        {
            e.ToTable("aldaRia_KundeKonfiguration", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_ProjektKonfiguration(EntityTypeConfiguration<ProjektKonfiguration> e)
        {
            e.ToTable("aldaRia_ProjektKonfiguration", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_FreimeldungMessage(EntityTypeConfiguration<FreimeldungMessage> e)
        {
            e.ToTable("aldaRia_FreimeldungMessage", "mobile");
            e.HasKey(a => a.Id);
            // Computed means Entity Framework never sends CreatedAt in INSERT or UPDATE statements
            // and reads the database's value back after saving, so the table must fill it in
            // itself. IsOptional keeps the column nullable. The other message and project entities
            // below use the same setting.
            e.Property(a => a.CreatedAt).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed).IsOptional();
        }

        private void OnModelCreatingEntity_ArtikelKonfiguration(EntityTypeConfiguration<ArtikelKonfiguration> e)
        {
            e.ToTable("aldaRia_ArtikelKonfiguration", "mobile");
            e.HasKey(a => a.Id);
        }

        private void OnModelCreatingEntity_MaterialverbrauchMessage(EntityTypeConfiguration<MaterialverbrauchMessage> e)
        {
            e.ToTable("aldaRia_MaterialverbrauchMessage", "mobile");
            e.HasKey(a => a.Id);
            e.Property(a => a.CreatedAt).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed).IsOptional();
        }

        private void OnModelCreatingEntity_Projekt(EntityTypeConfiguration<Projekt> e)
        {
            e.ToTable("aldaRia_Projekt", "mobile");
            e.HasKey(a => a.Id);
            e.Property(a => a.CreatedAt).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed).IsOptional();
        }

        private void OnModelCreatingEntity_ProjektSpule(EntityTypeConfiguration<ProjektSpule> e)
        {
            e.ToTable("aldaRia_ProjektSpule", "mobile");
            e.HasKey(a => a.Id);
            e.Property(a => a.CreatedAt).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed).IsOptional();
        }

        private void OnModelCreatingEntity_ProjektSpuleDeleteMessage(EntityTypeConfiguration<ProjektSpuleDeleteMessage> e)
        {
            e.ToTable("aldaRia_ProjektSpuleDeleteMessage", "mobile");
            e.HasKey(a => a.Id);
            e.Property(a => a.CreatedAt).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed).IsOptional();
        }

        private void OnModelCreatingEntity_ProjektSpuleAddMessage(EntityTypeConfiguration<ProjektSpuleAddMessage> e)
        {
            e.ToTable("aldaRia_ProjektSpuleAddMessage", "mobile");
            e.HasKey(a => a.Id);
            e.Property(a => a.CreatedAt).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed).IsOptional();
        }

        private void OnModelCreatingEntity_SpuleStandortMessage(EntityTypeConfiguration<SpuleStandortMessage> e)
        {
            e.ToTable("aldaRia_SpuleStandortMessage", "mobile");
            e.HasKey(a => a.Id);
            e.Property(a => a.CreatedAt).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed).IsOptional();
            // Precision 18 with scale 15 leaves 3 digits before the decimal point and 15 after,
            // for example 179.123456789012345, which covers latitudes of ±90 and longitudes of
            // ±180.
            e.Property(a => a.Breitengrad).HasPrecision(18, 15);
            e.Property(a => a.Laengengrad).HasPrecision(18, 15);
        }

        private void OnModelCreatingEntity_UserPublicKey(EntityTypeConfiguration<UserPublicKey> e)
        {
            e.ToTable("aldaRia_UserPublicKey", "mobile");
            e.HasKey(a => a.ID);
            // Like User, this key is an identity column filled in by the database on insert.
            e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
        }

        private void OnModelCreatingEntity_LogoutMessage(EntityTypeConfiguration<LogoutMessage> e)
        {
            e.ToTable("aldaRia_LogoutMessage", "mobile");
            e.HasKey(a => a.Id);
            e.Property(a => a.CreatedAt).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed).IsOptional();
        }

#endregion

        /// <summary>
        /// Stamping runs before the base save, so the audit values go out in the same INSERT or
        /// UPDATE statements.
        /// </summary>
        public override int SaveChanges()
        {
            process_IEntityBase();
            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync()
        {
            // The parameterless async save stamps entities the same way as SaveChanges. The base's
            // parameterless overload would call the overload below and stamp again.
            process_IEntityBase();
            return base.SaveChangesAsync(CancellationToken.None);
        }

        /// <summary>
        /// Also reached from the parameterless async overload above, which passes
        /// CancellationToken.None.
        /// </summary>
        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            process_IEntityBase();
            return base.SaveChangesAsync(cancellationToken);
        }

        private void process_IEntityBase()
        {
            // The user is resolved in this order: the name given to the constructor, then the Guid
            // from the current HTTP user's claims, then "Anonymous", also for a signed-in user with
            // no Guid in their claims or an identity that is not a ClaimsIdentity.
            var userId = _username != null ? _username : HttpContext.Current != null && HttpContext.Current.User != null ? GetUserId(HttpContext.Current.User.Identity)?.ToString() ?? "Anonymous" : "Anonymous";

            // Entries runs change detection when auto-detection is on, so entities edited without
            // proxies still show up as Modified. ToList takes a snapshot before the loop writes to
            // the entities. Deleted and Unchanged entries, and entities that do not implement
            // IEntityBase, are left alone.
            foreach (var entry in ChangeTracker.Entries<IEntityBase>().Where(x => x.State == System.Data.Entity.EntityState.Added || x.State == System.Data.Entity.EntityState.Modified).ToList())
            {
                // New rows get both the creation and the modification fields. Modified rows only
                // get the modification fields, which keeps their original creation stamp.
                if (entry.State == System.Data.Entity.EntityState.Added)
                {
                    // DateTime.Now is local server time and is read separately for each field, so
                    // DateCreated and DateModified can differ by a few ticks.
                    entry.Entity.DateCreated = DateTime.Now;
                    entry.Entity.UserCreated = userId;
                }

                entry.Entity.DateModified = DateTime.Now;
                entry.Entity.UserModified = userId;
            }
        }

        /// <summary>
        /// The primary SID claim wins over NameIdentifier. If the SID value is "abc", which is not
        /// a Guid, and NameIdentifier holds a valid Guid, that Guid is returned. If neither parses,
        /// the result is null. Both lookups run before any parsing, and SingleOrDefault throws
        /// InvalidOperationException when there is more than one claim of either type.
        /// </summary>
        public Guid? GetUserId(ClaimsIdentity claimsIdentity)
        {
            Guid? result = null;
            var nameIdentifierClaim = claimsIdentity.Claims.Where(c => c.Type == ClaimTypes.NameIdentifier).Select(c => c.Value).SingleOrDefault();
            var sidClaim = claimsIdentity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/primarysid").Select(c => c.Value).SingleOrDefault();
            // Guid.TryParse returns false for a null string, so a missing claim just falls through
            // to the next one.
            Guid sid;
            if (Guid.TryParse(sidClaim, out sid))
                result = sid;
            else
                if (Guid.TryParse(nameIdentifierClaim, out sid))
                result = sid;

            return result;
        }

        /// <summary>
        /// A null identity or one that is not a ClaimsIdentity yields null, which
        /// process_IEntityBase turns into "Anonymous".
        /// </summary>
        public Guid? GetUserId(IIdentity identity)
        {
            if (identity is ClaimsIdentity)
                return GetUserId((ClaimsIdentity)identity);
            else
                return null;
        }
    }
}
