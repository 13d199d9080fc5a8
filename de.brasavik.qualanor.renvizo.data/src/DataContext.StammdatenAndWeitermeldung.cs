/*
 * Maps a set of entity classes to SQL tables for Entity Framework 6 through the fluent API. Each
 * private method receives the EntityTypeConfiguration of one entity and sets its table and schema,
 * primary key, key generation, required columns, lengths and precision, and its relationships.
 * Customer, address, country, postal code, spool and manufacturer entities go to dbo, while the
 * search and forwarding entities go to the ralranor schema. Several entities point at Kunde, Land
 * or SpulenHersteller through foreign keys, so these tables form one linked model.
 */
using de.brasavik.qualanor.renvizo.data.Models.RALRANOR;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace de.brasavik.qualanor.renvizo.data
{
    public partial class DataContext : DbContext
    {
        private void OnModelCreatingEntity_GelieferteSpule(EntityTypeConfiguration<Models.GelieferteSpule> e)
        {
            e.ToTable("GelieferteSpule", "dbo");
            // The key is composite, so there is one row per customer, article group, delivery year
            // and delivery month. Saving a second row with the same four values is rejected as a
            // duplicate key.
            e.HasKey(a => new
            {
                a.Kundennummer,
                a.Artikelgruppe,
                a.Lieferjahr,
                a.Liefermonat
            });

            e.Property(a => a.Kundennummer).IsRequired();
            e.Property(a => a.Artikelgruppe).IsRequired();
            e.Property(a => a.Lieferjahr).IsRequired();
            e.Property(a => a.Liefermonat).IsRequired();

            // WithMany() is called without a navigation, so Kunde has no collection of these rows.
            // Kundennummer is both part of the key and the required foreign key to Kunde.
            e.HasRequired(x => x.Kunde).WithMany().HasForeignKey(x => x.Kundennummer);
        }

        private void OnModelCreatingEntity_Rueckgabeverhalten(EntityTypeConfiguration<Models.Rueckgabeverhalten> e)
        {
            e.ToTable("Rueckgabeverhalten", "dbo");
            // Adds Entlastungsjahr and Entlastungsmonat to the delivery key. One delivery month
            // can therefore have several rows, one for each relief month.
            e.HasKey(a => new
            {
                a.Kundennummer,
                a.Artikelgruppe,
                a.Lieferjahr,
                a.Liefermonat,
                a.Entlastungsjahr,
                a.Entlastungsmonat
            });

            e.Property(a => a.Kundennummer).IsRequired();
            e.Property(a => a.Artikelgruppe).IsRequired();
            e.Property(a => a.Lieferjahr).IsRequired();
            e.Property(a => a.Liefermonat).IsRequired();
            e.Property(a => a.Entlastungsjahr).IsRequired();
            e.Property(a => a.Entlastungsmonat).IsRequired();

            e.HasRequired(x => x.Kunde).WithMany().HasForeignKey(x => x.Kundennummer);

        }

        private void OnModelCreatingEntity_Adresse(EntityTypeConfiguration<Models.Adresse> e)
        {
            e.ToTable("Adresse", "dbo");
            e.HasKey(a => a.ID);
            // The database creates ID on insert, so the value set on a new Adresse is not what
            // gets stored.
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // decimal(18,15) keeps 15 digits after the point and leaves 3 before it. A value such
            // as 52.520008 fits, but any magnitude of 1000 or more overflows the column.
            e.Property(x => x.Breitengrad).HasPrecision(18, 15);
            e.Property(x => x.Laengengrad).HasPrecision(18, 15);

            // Every address needs an existing Land row, and Land_ID is the column that holds this
            // link.
            e.HasRequired(x => x.Land).WithMany().HasForeignKey(x => x.Land_ID);
        }

        private void OnModelCreatingEntity_Land(EntityTypeConfiguration<Models.Land> e)
        {
            e.ToTable("Land", "dbo");
            e.HasKey(a => a.ID);
            // ID is not generated, so the caller must set it before insert. The next line limits
            // it to at most two characters.
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None).IsRequired();

            e.Property(a => a.ID).HasMaxLength(2).IsRequired();
        }

        private void OnModelCreatingEntity_LandBezeichnung(EntityTypeConfiguration<Models.LandBezeichnung> e)
        {
            e.ToTable("LandBezeichnung", "dbo");
            e.HasKey(x => x.ID);
            e.Property(x => x.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // Unlike the other links to Land, this one is navigable from the Land side through its
            // Bezeichnungen collection.
            e.HasRequired(x => x.Land).WithMany(x => x.Bezeichnungen).HasForeignKey(x => x.Land_ID);
        }

        private void OnModelCreatingEntity_Postleitzahl(EntityTypeConfiguration<Models.Postleitzahl> e)
        {
            e.ToTable("Postleitzahl", "dbo");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            e.HasRequired(x => x.Land).WithMany().HasForeignKey(x => x.Land_ID);
        }

        private void OnModelCreatingEntity_SpulenHersteller(EntityTypeConfiguration<Models.SpulenHersteller> e)
        {
            e.ToTable("SpulenHersteller", "dbo");
            // The key is the string HerstellerCode rather than a generated number, so it must be
            // supplied and be unique within 64 characters.
            e.HasKey(a => a.HerstellerCode);

            e.Property(a => a.HerstellerCode).HasMaxLength(64).IsRequired();
            e.Property(a => a.ILN).HasMaxLength(64);
        }

        private void OnModelCreatingEntity_Spule(EntityTypeConfiguration<Models.Spule> e)
        {
            e.ToTable("Spule", "dbo");
            e.HasKey(a => a.Spulennummer);

            e.Property(a => a.Spulennummer).HasMaxLength(10).IsRequired();
            e.Property(a => a.Flansch).IsRequired();
            e.Property(a => a.Spulennummer).HasMaxLength(40).IsRequired();
            e.Property(a => a.Spulennummer).HasMaxLength(40).IsRequired();
            e.Property(a => a.HerstellerCode).HasMaxLength(64).IsRequired();

            // Spule.HerstellerCode uses the same 64-character limit as the key it points to, and
            // each manufacturer lists its spools through Spulen.
            e.HasRequired(x => x.Hersteller).WithMany(x => x.Spulen).HasForeignKey(x => x.HerstellerCode);
        }

        private void OnModelCreatingEntity_Kunde(EntityTypeConfiguration<Models.Kunde> e)
        {
            e.ToTable("Kunde", "dbo");
            e.HasKey(x => x.Kundennummer);

            e.Property(a => a.Kundennummer).IsRequired();
            // Each customer needs an address through Adresse_ID, and Adresse has no navigation
            // back to its customers.
            e.HasRequired(x => x.Adresse).WithMany().HasForeignKey(x => x.Adresse_ID);
        }

        private void OnModelCreatingEntity_RALRANOR_Kundennummersuche(EntityTypeConfiguration<RALRANOR_Kundennummersuche> e)
        {
            // Tables for this part live in the ralranor schema, not dbo.
            e.ToTable("Kundennummersuche", "ralranor");
            e.HasKey(a => a.ID);
            // Like the other ralranor entities, this one has an identity ID that the database
            // assigns on insert.
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
        }

        private void OnModelCreatingEntity_RALRANOR_Weitermeldung(EntityTypeConfiguration<RALRANOR_Weitermeldung> e)
        {
            e.ToTable("Weitermeldung", "ralranor");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
        }

        private void OnModelCreatingEntity_RALRANOR_WeitermeldungPosition(EntityTypeConfiguration<RALRANOR_WeitermeldungPosition> e)
        {
            e.ToTable("WeitermeldungPosition", "ralranor");
            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // A position cannot exist without its Weitermeldung, and each Weitermeldung reaches
            // its positions through Positionen.
            e.HasRequired(x => x.Weitermeldung).WithMany(x => x.Positionen).HasForeignKey(x => x.Weitermeldung_ID);
        }
    }
}
