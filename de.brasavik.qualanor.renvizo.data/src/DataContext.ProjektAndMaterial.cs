/*
 * Entity Framework 6 fluent mappings for project, coil, material, rights, postal-code and revenue
 * entities, all in the dbo schema. Each private method receives the configuration builder for one
 * entity type and sets its table, primary key, identity columns, unmapped properties and
 * relationships. The methods share no state, so the order in which they run does not matter.
 */
using de.brasavik.qualanor.renvizo.data.Models;
using de.brasavik.qualanor.renvizo.data.Views;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace de.brasavik.qualanor.renvizo.data
{
    public partial class DataContext : DbContext
    {
        #region Konfiguration der Entitäten

        /// <summary>
        /// The key spans all three columns with no generated value. Rights rows are unique only as
        /// a combination, so one user may hold several rights.
        /// </summary>
        private void OnModelCreatingEntity_Anwendungsrechtverwaltung(EntityTypeConfiguration<Anwendungsrechtverwaltung> e)
        {
            e.ToTable("Anwendungsrechtverwaltung", "dbo");

            e.HasKey(a => new { a.Anwendungsrecht_ID, a.User_SID, a.Benutzer_ID });
        }

        private void OnModelCreatingEntity_Kundenrechtverwaltung(EntityTypeConfiguration<Kundenrechtverwaltung> e)
        {
            e.ToTable("Kundenrechtverwaltung", "dbo");

            e.HasKey(a => new { a.Kundennummer, a.User_SID, a.Benutzer_ID });
        }

        private void OnModelCreatingEntity_Projekt(EntityTypeConfiguration<Projekt> e)
        {
            e.ToTable("Projekt", "dbo");

            e.HasKey(a => a.ID);
            // The identity setting means EF does not send ID on insert. It reads the value
            // generated by SQL Server back into the entity after SaveChanges.
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            // Status is not persisted. The table column named Status is read and written through
            // StatusString instead.
            e.Ignore(x => x.Status);
            e.Property(x => x.StatusString).HasColumnName("Status");

            // Same split as Status: ProjektleiterAnrede stays unmapped and its column is bound to
            // ProjektleiterAnredeString.
            e.Ignore(x => x.ProjektleiterAnrede);
            e.Property(x => x.ProjektleiterAnredeString).HasColumnName("ProjektleiterAnrede");

            // WithMany() without an argument leaves Kunde without a collection of projects, so the
            // relationship can only be navigated from Projekt.
            e.HasRequired(x => x.Kunde).WithMany().HasForeignKey(x => x.Kundennummer);
        }

        private void OnModelCreatingEntity_ProjektSpule(EntityTypeConfiguration<ProjektSpule> e)
        {
            e.ToTable("ProjektSpule", "dbo");

            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            e.HasRequired(x => x.Projekt).WithMany(x => x.ProjektSpulen).HasForeignKey(x => x.Projekt_ID);

            // The composite foreign key must list Spulennummer and Bewegungsnummer in the same
            // order as the key of Spulenlieferung, because EF6 matches composite keys by position.
            e.HasRequired(x => x.Spulenlieferung).WithMany(x => x.ProjektSpulen).HasForeignKey(x => new { x.Spulennummer, x.Bewegungsnummer });
        }
        
        private void OnModelCreatingEntity_ProjektGeoRadius(EntityTypeConfiguration<ProjektGeoRadius> e)
        {
            e.ToTable("ProjektGeoRadius", "dbo");

            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            e.HasRequired(x => x.Projekt).WithMany(x => x.ProjektGeoRadien).HasForeignKey(x => x.Projekt_ID);
            // Adresse has no inverse collection, so one address can be referenced by many radii.
            e.HasRequired(x => x.Adresse).WithMany().HasForeignKey(x => x.Adresse_ID);
        }
        
        private void OnModelCreatingEntity_KundeMaterialStammdaten(EntityTypeConfiguration<KundeMaterialStammdaten> e)
        {
            e.ToTable("KundeMaterialStammdaten", "dbo");

            e.HasKey(a => a.ID);
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            e.HasRequired(x => x.Kunde).WithMany(x => x.KundeMaterialStammdaten).HasForeignKey(x => x.Kundennummer);
        }

        private void OnModelCreatingEntity_MaterialverbrauchJournal(EntityTypeConfiguration<MaterialverbrauchJournal> e)
        {
            e.ToTable("MaterialverbrauchJournal", "dbo");

            e.HasKey(a => a.ID);
            e.Property(x => x.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();

            e.HasRequired(x => x.Spulenlieferung).WithMany(x => x.MaterialverbrauchJournal).HasForeignKey(x => new { x.Spulennummer, x.Bewegungsnummer });

            // Optional, so Projekt_ID is nullable and journal entries can exist without any
            // project.
            e.HasOptional(x => x.Projekt).WithMany(x => x.MaterialverbrauchJournal).HasForeignKey(x => x.Projekt_ID);
        }

        private void OnModelCreatingEntity_PLZKoordinaten(EntityTypeConfiguration<PLZKoordinaten> e)
        {
            e.ToTable("PLZKoordinaten", "dbo");

            // The postal code alone is not unique. The same PLZ can appear once per Land.
            e.HasKey(a => new { a.PLZ, a.Land });
            e.Property(a => a.PLZ).IsRequired();
            e.Property(a => a.Land).IsRequired();

            // Precision 18,6 keeps six decimal places, for example 52.520008. Coordinates with
            // more decimals cannot be stored exactly.
            e.Property(a => a.Lat).HasPrecision(18, 6);
            e.Property(a => a.Long).HasPrecision(18, 6);
        }

        private void OnModelCreatingEntity_UmsatzSystemspule(EntityTypeConfiguration<UmsatzSystemspule> e)
        {
            e.ToTable("UmsatzSystemspule", "dbo");

            // One revenue row per customer, article group and year, for example customer 1001,
            // group A, 2023.
            e.HasKey(a => new { a.Kundennummer, a.Artikelgruppe, a.UmsatzJahr });
            e.Property(a => a.Kundennummer).IsRequired();
            e.Property(a => a.Artikelgruppe).IsRequired();
            e.Property(a => a.UmsatzJahr).IsRequired();

            e.HasRequired(x => x.Kunde).WithMany().HasForeignKey(x => x.Kundennummer);
        }
        #endregion
    }
}
