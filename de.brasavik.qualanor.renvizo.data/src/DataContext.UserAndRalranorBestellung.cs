/*
 * Sets up the Entity Framework 6 fluent mappings for user accounts, user details, the ralranor
 * ordering and demand-planning tables, and two dbo entities. Each private method takes one entity
 * type's configuration object and gives it a table, a schema, a key and column or relationship
 * rules. Enum-like properties follow one pattern: the typed property is ignored and a string
 * counterpart is stored in a column named after it. The methods share no state, so they can run in
 * any order as long as each gets its own type's configuration.
 */
using de.brasavik.qualanor.renvizo.data.Models.Auth;
using de.brasavik.qualanor.renvizo.data.Models.RALRANOR;
using de.brasavik.qualanor.renvizo.data.Views;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace de.brasavik.qualanor.renvizo.data
{
    public partial class DataContext : DbContext
    {
        private void OnModelCreatingEntity_User(EntityTypeConfiguration<User> e)
        {
            e.ToTable("User", "auth");
            e.HasKey(a => a.SID);
            // Status is left out of the model, so its value is only persisted through
            // StatusString, which is read from and written to the Status column.
            e.Ignore(a => a.Status);
            e.Property(a => a.StatusString).HasColumnName("Status");

            // The database assigns SID on insert, and Entity Framework reads the generated value
            // back into the entity after saving.
            e.Property(a => a.SID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
            e.Property(a => a.Username).HasMaxLength(255).IsRequired();
            e.Property(a => a.EMail).HasMaxLength(255).IsRequired();
            // IsOptional allows null here, so a user row can exist without a password or salt.
            e.Property(a => a.Password).HasMaxLength(255).IsOptional();
            e.Property(a => a.PasswordSalt).HasMaxLength(255).IsOptional();
            // This repeats the column name from the earlier mapping and adds the length and
            // required rules; had the two names differed, this later one would have won.
            e.Property(a => a.StatusString).HasColumnName("Status").HasMaxLength(255).IsRequired();
            e.Property(a => a.ResetToken).HasMaxLength(512);
            e.Property(a => a.InvitedRegistrationToken).HasMaxLength(512);
            // This line adds no rule, so PasswordChange keeps its default mapping.
            e.Property(a => a.PasswordChange);
        }

        private void OnModelCreatingEntity_UserDetails(EntityTypeConfiguration<UserDetails> e)
        {
            e.ToTable("UserDetails", "auth");
            // The key is not generated by the database, because UserDetails shares its primary key
            // with User (see the relationship below).
            e.HasKey(a => a.User_SID);
            e.Property(a => a.User_SID).IsRequired();
            // Anrede and Sprache are stored as text through their string counterparts, in the same
            // way as User.Status.
            e.Ignore(x => x.Anrede);
            e.Property(x => x.AnredeString).HasColumnName("Anrede");
            e.Ignore(x => x.Sprache);
            e.Property(x => x.SpracheString).HasColumnName("Sprache");
            e.Property(a => a.Vorname).HasMaxLength(64).IsRequired();
            e.Property(a => a.Nachname).HasMaxLength(64).IsRequired();
            e.Property(a => a.Telefon).HasMaxLength(64);
            e.Property(a => a.Mobil).HasMaxLength(64);
            e.Property(a => a.Firma).HasMaxLength(255);
            e.Property(a => a.Position).HasMaxLength(255);
            e.Property(a => a.IsGuest).IsOptional();

            // UserDetails is the dependent end, so User_SID is both its key and the foreign key to
            // User.SID, and deleting a User also deletes its UserDetails row.
            e.HasRequired(a => a.User).WithRequiredDependent(a => a.UserDetails).WillCascadeOnDelete();
        }
        private void OnModelCreatingEntity_RALRANOR_Bedarfsplanung(EntityTypeConfiguration<RALRANOR_Bedarfsplanung> e)
        {
            e.ToTable("Bedarfsplanung","ralranor");
        e.HasKey(a => a.ID);
        e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
        }
        private void OnModelCreatingEntity_RALRANOR_BedarfsplanungPosition(EntityTypeConfiguration<RALRANOR_BedarfsplanungPosition> e)
        {
            e.ToTable("BedarfsplanungPosition","ralranor");
        e.HasKey(a => a.ID);
        e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();

        // Each position must belong to exactly one Bedarfsplanung through Bedarfsplanung_ID, and
        // the plan exposes them as Positionen.
        e.HasRequired(x => x.Bedarfsplanung).WithMany(x => x.Positionen).HasForeignKey(x => x.Bedarfsplanung_ID);
        }
        private void OnModelCreatingEntity_RALRANOR_BestellungAnsprechpartner(EntityTypeConfiguration<RALRANOR_BestellungAnsprechpartner> e)
        {
            e.ToTable("BestellungAnsprechpartner","ralranor");
        e.HasKey(a => a.ID);
        e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
        }
        private void OnModelCreatingEntity_RALRANOR_BestellungLieferanschrift(EntityTypeConfiguration<RALRANOR_BestellungLieferanschrift> e)
        {
            e.ToTable("BestellungLieferanschrift","ralranor");
        e.HasKey(a => a.ID);
        e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
        }
        private void OnModelCreatingEntity_RALRANOR_Bestellung(EntityTypeConfiguration<RALRANOR_Bestellung> e)
        {
            e.ToTable("Bestellung","ralranor");
        e.HasKey(a => a.ID);
        e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
        e.Ignore(x => x.Bestellart);
        e.Property(x => x.BestellartString).HasColumnName("Bestellart");

        // WithMany() has no navigation, so many orders can point to the same contact person or
        // delivery address, but those entities hold no collection back to the orders.
        e.HasRequired(x => x.Ansprechpartner).WithMany().HasForeignKey(x => x.Ansprechpartner_ID);
        e.HasRequired(x => x.Lieferanschrift).WithMany().HasForeignKey(x => x.Lieferanschrift_ID);
        }
        private void OnModelCreatingEntity_RALRANOR_BestellungPosition(EntityTypeConfiguration<RALRANOR_BestellungPosition> e)
        {
            e.ToTable("BestellungPosition","ralranor");
        e.HasKey(a => a.ID);
        e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();

        // Same one-to-many shape as the demand-planning positions, keyed by Bestellung_ID.
        e.HasRequired(x => x.Bestellung).WithMany(x => x.Positionen).HasForeignKey(x => x.Bestellung_ID);
        }
        private void OnModelCreatingEntity_RALRANOR_OutboundTransaction(EntityTypeConfiguration<RALRANOR_OutboundTransaction> e)
        {
            e.ToTable("OutboundTransaction","ralranor");
        e.HasKey(a => a.ID);
        e.Property(a => a.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();
        // Vorgang, Status and Service each persist only through their string counterparts in the
        // columns with the matching names.
        e.Ignore(x => x.Vorgang);
        e.Property(x => x.VorgangString).HasColumnName("Vorgang");
        e.Ignore(x => x.Status);
        e.Property(x => x.StatusString).HasColumnName("Status");
        e.Ignore(x => x.Service);
        e.Property(x => x.ServiceString).HasColumnName("Service");

        }
        private void OnModelCreatingEntity_Benutzerverwaltung(EntityTypeConfiguration<Benutzerverwaltung> e)
        {
        e.ToTable("Benutzerverwaltung", "dbo");
        // The key combines both columns, so a row is identified by the pair of User_SID and
        // Benutzer_ID, and neither value has to be unique on its own.
        e.HasKey(a => new { a.User_SID, a.Benutzer_ID });
        }
        private void OnModelCreatingEntity_AktuellerSpulenlieferungStandort(EntityTypeConfiguration<AktuellerSpulenlieferungStandort> e)
        {
            e.ToTable("AktuellerSpulenlieferungStandort", "dbo");
            e.HasKey(a => a.SpulenlieferungStandort_ID);
        }
    }
}
