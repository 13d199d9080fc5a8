/*
 * Builds the Entity Framework 6 mapping for release notices in the "ralranor" schema and for
 * orders, delivery agreements and articles in "dbo". Each private method takes the configuration
 * builder for one entity type and sets its table, its key, its relationships and which properties
 * are stored. The methods touch only the builder they are given and share no state. Foreign keys
 * form chains: Freimeldung to its positions, and Abholdaten to its Ladehilfen. Bestellung leads
 * through Bestellposition and Lieferposition to Artikel, and Liefervereinbarung leads through
 * SpulendurchmesserPosition and Liefervereinbarungsposition to Artikel.
 */
namespace de.brasavik.qualanor.renvizo.data
{
    using de.brasavik.qualanor.renvizo.data.Models;
    using de.brasavik.qualanor.renvizo.data.Models.RALRANOR;
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;

    public partial class DataContext : DbContext {

        #region 'ralranor' Structuralentities

        /// <summary>
        /// Each method here maps one release-notice table in the "ralranor" schema with an identity
        /// primary key.
        /// </summary>
        private void OnModelCreatingEntity_RALRANOR_Freimeldung(EntityTypeConfiguration<RALRANOR_Freimeldung> e) {
            // The schema is passed explicitly, so the table does not fall back to the model's
            // default schema.
            e.ToTable("Freimeldung", "ralranor");
            e.HasKey(a => a.ID);
            // Identity means the database assigns ID on insert, and EF reads it back after
            // SaveChanges. Any ID set on a new entity before saving is not used.
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();   

            // WithMany() with no argument makes the relationship one-way. The principal has no
            // collection back to Freimeldung, so one Abholdaten row may be referenced by several
            // notices.
            e.HasRequired(x => x.Freimelder).WithMany().HasForeignKey(x => x.Freimelder_ID);
            e.HasRequired(x => x.Abholdaten).WithMany().HasForeignKey(x => x.Abholdaten_ID);
            
            // HasOptional makes Kundennummer and Kundendaten_ID nullable, so a notice can be saved
            // without a customer.
            e.HasOptional(x => x.Kunde).WithMany().HasForeignKey(x => x.Kundennummer);
            e.HasOptional(x => x.Kundendaten).WithMany().HasForeignKey(x => x.Kundendaten_ID);

            // Sprache is left out of the model, and its string form is stored in the column named
            // "Sprache", so only one property maps to that column.
            e.Ignore(x => x.Sprache);
            e.Property(x => x.SpracheString).HasColumnName("Sprache");
        }

        private void OnModelCreatingEntity_RALRANOR_Freimeldung_Position(EntityTypeConfiguration<RALRANOR_FreimeldungPosition> e) {
            e.ToTable("FreimeldungPosition", "ralranor");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // Naming Positionen on both ends makes EF treat the collection and the back-reference
            // as a single relationship rather than two separate foreign keys.
            e.HasRequired(x => x.Freimeldung).WithMany(x => x.Positionen).HasForeignKey(x => x.Freimeldung_ID);
        }

        private void OnModelCreatingEntity_RALRANOR_Freimeldung_Freimelder(EntityTypeConfiguration<RALRANOR_FreimeldungFreimelder> e) {
            e.ToTable("FreimeldungFreimelder", "ralranor");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
        }

        private void OnModelCreatingEntity_RALRANOR_Freimeldung_Kundendaten(EntityTypeConfiguration<RALRANOR_FreimeldungKundendaten> e) {
            e.ToTable("FreimeldungKundendaten", "ralranor");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
        }

        private void OnModelCreatingEntity_RALRANOR_Freimeldung_Abholdaten(EntityTypeConfiguration<RALRANOR_FreimeldungAbholdaten> e) {
            e.ToTable("FreimeldungAbholdaten", "ralranor");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
        }

        private void OnModelCreatingEntity_RALRANOR_Freimeldung_Ladehilfe(EntityTypeConfiguration<RALRANOR_FreimeldungLadehilfe> e) {
            e.ToTable("FreimeldungLadehilfe", "ralranor");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
            // Ladehilfen hang off Abholdaten, not off the notice, so they are reached through
            // Freimeldung.Abholdaten.
            e.HasRequired(x => x.Abholdaten).WithMany(x => x.Ladehilfen).HasForeignKey(x => x.Abholdaten_ID);
        }

        #endregion

        /// <summary>
        /// Artikel uses its natural key QUALANORType instead of a generated ID, so Lieferposition
        /// and Liefervereinbarungsposition reference it through a column of the same name.
        /// </summary>
        private void OnModelCreatingEntity_Artikel(EntityTypeConfiguration<Artikel> e) {
            e.ToTable("Artikel", "dbo");
            e.HasKey(a => a.QUALANORType);
            e.Property(a => a.QUALANORType).IsRequired();

            e.Ignore(x => x.Einheit);
            // Same pattern as Sprache: the typed Einheit is not stored, and EinheitString persists
            // it under the "Einheit" column.
            e.Property(x => x.EinheitString).HasColumnName("Einheit");
        }

        private void OnModelCreatingEntity_Bestellung(EntityTypeConfiguration<Bestellung> e) {
            e.ToTable("Bestellung", "dbo");
            // Bestellnummer is the natural key and also the foreign key column name that
            // BestellungBestellposition uses to point back here.
            e.HasKey(a => a.Bestellnummer);
            e.Property(a => a.Bestellnummer).IsRequired();

            // Both status and kind are stored through their string counterparts under the original
            // column names.
            e.Ignore(x => x.Bestellstatus);
            e.Property(x => x.BestellstatusString).HasColumnName("Bestellstatus");
            e.Ignore(x => x.Bestellart);
            e.Property(x => x.BestellartString).HasColumnName("Bestellart");

            // Auftraggeber must always be set, while the Empfaenger key may be null. Each uses its
            // own foreign key column, so the two relationships do not collide.
            e.HasRequired(x => x.Auftraggeber).WithMany().HasForeignKey(x => x.AuftraggeberKundennummer);
            e.HasOptional(x => x.Empfaenger).WithMany().HasForeignKey(x => x.EmpfaengerKundennummer);
            e.HasRequired(x => x.LieferanschriftAdresse).WithMany().HasForeignKey(x => x.LieferanschriftAdresse_ID);
        }

        private void OnModelCreatingEntity_BestellungBestellposition(EntityTypeConfiguration<BestellungBestellposition> e) {
            e.ToTable("BestellungBestellposition", "dbo");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            e.Ignore(x => x.Status);
            e.Property(x => x.StatusString).HasColumnName("Status");

            // The position's foreign key reuses the parent's key name, Bestellnummer, and feeds
            // the Bestellpositionen collection.
            e.HasRequired(x => x.Bestellung).WithMany(x => x.Bestellpositionen).HasForeignKey(x => x.Bestellnummer);
        }

        private void OnModelCreatingEntity_BestellungLieferposition(EntityTypeConfiguration<BestellungLieferposition> e) {
            e.ToTable("BestellungLieferposition", "dbo");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // Each Lieferposition needs both a parent Bestellposition and an Artikel. Saving one
            // with either key unset violates the required relationship.
            e.HasRequired(x => x.Bestellposition).WithMany(x => x.Lieferpositionen).HasForeignKey(x => x.Bestellposition_ID);
            e.HasRequired(x => x.Artikel).WithMany().HasForeignKey(x => x.QUALANORType);
        }

        private void OnModelCreatingEntity_Liefervereinbarung(EntityTypeConfiguration<Liefervereinbarung> e) {
            e.ToTable("Liefervereinbarung", "dbo");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // Every Liefervereinbarung is tied to exactly one customer by Kundennummer. Unlike on
            // Freimeldung, this key cannot be null.
            e.HasRequired(x => x.Kunde).WithMany().HasForeignKey(x => x.Kundennummer);
        }

        private void OnModelCreatingEntity_LiefervereinbarungSpulendurchmesserPosition(EntityTypeConfiguration<LiefervereinbarungSpulendurchmesserPosition> e) {
            e.ToTable("LiefervereinbarungSpulendurchmesserPosition", "dbo");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // This is the first level under a Liefervereinbarung. Its positions are filled through
            // SpulendurchmesserPositionen.
            e.HasRequired(x => x.Liefervereinbarung).WithMany(x => x.SpulendurchmesserPositionen).HasForeignKey(x => x.Liefervereinbarung_ID);
        }

        private void OnModelCreatingEntity_Liefervereinbarungsposition(EntityTypeConfiguration<Liefervereinbarungsposition> e) {
            e.ToTable("Liefervereinbarungsposition", "dbo");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // This is the second level: each Liefervereinbarungsposition belongs to one
            // SpulendurchmesserPosition. Both this link and the Artikel link are required.
            e.HasRequired(x => x.SpulendurchmesserPosition).WithMany(x => x.Liefervereinbarungspositionen).HasForeignKey(x => x.SpulendurchmesserPosition_ID);
            e.HasRequired(x => x.Artikel).WithMany().HasForeignKey(x => x.QUALANORType);
        }
    }
}
