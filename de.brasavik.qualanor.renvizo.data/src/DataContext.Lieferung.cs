/*
 * Maps the delivery, demand-planning, receipt and coil-delivery entities to tables in the dbo
 * schema with the Entity Framework 6 fluent API. Each private method gets the
 * EntityTypeConfiguration of one entity and sets its table, its key and how that key is generated,
 * and its relationships. These settings only take effect when the method is called while the model
 * is being built. Several entities hide an enum-like property from the mapping and store a string
 * twin under the original column name.
 */
using de.brasavik.qualanor.renvizo.data.Models;
using de.brasavik.qualanor.renvizo.data.Models.Auth;
using System.Data.Entity;

namespace de.brasavik.qualanor.renvizo.data
{
    public partial class DataContext : DbContext
    {
        /// <summary>
        /// Delivery option that belongs to exactly one agreement position, which lists its options
        /// in Lieferoptionen.
        /// </summary>
        private void OnModelCreatingEntity_Lieferoption(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Lieferoption> e)
        {
            e.ToTable("Lieferoption", "dbo");
            //Primärschlüssel festlegen
            e.HasKey(a => a.ID);
            //Kommentar: ID wird automatisch generiert
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
            // HasRequired makes Liefervereinbarungsposition_ID a non-null foreign key, so an
            // option can't be saved without an existing position row.
            e.HasRequired(x => x.Liefervereinbarungsposition).WithMany(x => x.Lieferoptionen)
                .HasForeignKey(x => x.Liefervereinbarungsposition_ID);
            // The article key property is QUALANORType, not an ID column; the value must match an
            // existing Artikel key.
            e.HasRequired(x => x.Artikel).WithMany()
                .HasForeignKey(x => x.QUALANORType);
        }
        /// <summary>
        /// Drop-shipment permission, tied to the customer who receives the service.
        /// </summary>
        private void OnModelCreatingEntity_StreckengeschaeftBerechtigung(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<StreckengeschaeftBerechtigung> e)
        {
            e.ToTable("StreckengeschaeftBerechtigung", "dbo");
            //Primärschlüssel festlegen
            e.HasKey(a => a.ID);
            //Kommentar: ID wird automatisch generiert
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
            // The foreign key is a customer number, not a generated ID, and the customer reaches
            // these rows through StreckengeschaeftBerechtigungAlsLeistungsempfaenger.
            e.HasRequired(x => x.Leistungsempfaenger).WithMany(x => x.StreckengeschaeftBerechtigungAlsLeistungsempfaenger)
                .HasForeignKey(x => x.LeistungsempfaengerKundennummer);
        }
        private void OnModelCreatingEntity_Lieferanschrift(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Lieferanschrift> e)
        {
            e.ToTable("Lieferanschrift", "dbo");
            //Primärschlüssel festlegen
            e.HasKey(a => a.ID);
            //Kommentar: ID wird automatisch generiert
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
            // Only StatusString reaches the database, in the column named Status; the Status
            // property itself is never read from or written to the table.
            e.Ignore(x => x.Status);
            e.Property(x => x.StatusString).HasColumnName("Status");
            // User_SID may be null, so an address need not belong to a user; WithMany() without an
            // argument means User has no collection pointing back here.
            e.HasOptional(x => x.User).WithMany()
                .HasForeignKey(x => x.User_SID);
            // Every delivery address must reference an existing Adresse row.
            e.HasRequired(x => x.Adresse).WithMany().HasForeignKey(x => x.Adresse_ID);
        }
        /// <summary>
        /// Same mapping shape as Lieferanschrift, stored in its own table.
        /// </summary>
        private void OnModelCreatingEntity_Meldeanschrift(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Meldeanschrift> e)
        {
            e.ToTable("Meldeanschrift", "dbo");
            //Primärschlüssel festlegen
            e.HasKey(a => a.ID);
            //Kommentar: ID wird automatisch generiert
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
            e.Ignore(x => x.Status);
            e.Property(x => x.StatusString).HasColumnName("Status");
            e.HasOptional(x => x.User).WithMany()
                .HasForeignKey(x => x.User_SID);
            e.HasRequired(x => x.Adresse).WithMany().HasForeignKey(x => x.Adresse_ID);
        }
        private void OnModelCreatingEntity_Bedarfsplanung(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Bedarfsplanung> e)
        {
            e.ToTable("Bedarfsplanung", "dbo");
            //Primärschlüssel festlegen
            e.HasKey(a => a.ID);
            //Kommentar: ID wird automatisch generiert
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
            // Plans are keyed to the customer by Kundennummer, and the customer lists them in
            // Bedarfsplanung.
            e.HasRequired(x => x.Kunde).WithMany(x => x.Bedarfsplanung)
                .HasForeignKey(x => x.Kundennummer);
        }
        private void OnModelCreatingEntity_BedarfsplanungPosition(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<BedarfsplanungPosition> e)
        {
            e.ToTable("BedarfsplanungPosition", "dbo");
            //Primärschlüssel festlegen
            e.HasKey(a => a.ID);
            //Kommentar: ID wird automatisch generiert
            e.Property(a => a.ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity).IsRequired();
            // A position can't exist without its plan, which collects its positions in Positionen.
            e.HasRequired(x => x.Bedarfsplanung).WithMany(x => x.Positionen)
                .HasForeignKey(x => x.Bedarfsplanung_ID);
            // Each position also needs an Artikel, and Artikel keeps no collection of positions.
            e.HasRequired(x => x.Artikel).WithMany()
                .HasForeignKey(x => x.QUALANORType);
        }

        /// <summary>
        /// The key is Quittung_ID with no database generation, so callers must assign a unique
        /// value before insert, or the primary key rejects the row.
        /// </summary>
        private void OnModelCreatingEntity_QuittungParameter(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<QuittungParameter> e)
        {
            e.ToTable("QuittungParameter", "dbo");
            //Primärschlüssel festlegen
            e.HasKey(a => a.Quittung_ID);
            //Kommentar: ID wird von der Applikation festgelegt
            e.Ignore(x => x.Quittungsreport);
            // Quittungsreport and Rolle are kept out of the mapping, so only their string twins
            // are stored, under the plain column names.
            e.Property(x => x.QuittungsreportString).HasColumnName("Quittungsreport");
            e.Ignore(x => x.Rolle);
            e.Property(x => x.RolleString).HasColumnName("Rolle");

            e.Property(a => a.Quittung_ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None).IsRequired();
        }
        private void OnModelCreatingEntity_QuittungTextsatz(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<QuittungTextsatz> e)
        {
            e.ToTable("QuittungTextsatz", "dbo");
            //Primärschlüssel festlegen
            e.HasKey(a => a.QuittungTextsatz_ID);
            // Text set IDs are assigned by the application as well.
            e.Property(a => a.QuittungTextsatz_ID).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None).IsRequired();
            // Many text sets may share one Quittung_ID, and each one also needs a Land row matched
            // by SpracheLKZ.
            e.HasRequired(x => x.QuittungParameter).WithMany()
                .HasForeignKey(x => x.Quittung_ID);
            e.HasRequired(x => x.Land).WithMany()
                .HasForeignKey(x => x.SpracheLKZ);
        }

        private void OnModelCreatingEntity_Seriennummer(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Seriennummer> e)
        {
            e.ToTable("Seriennummer", "dbo");
            // The key is the pair of range bounds, with no ID column. So 100–199 can be stored
            // only once, while an overlapping 150–249 is still accepted by this key.
            e.HasKey(a => new { a.SpulenNrVon, a.SpulenNrBis });
            e.HasRequired(x => x.Artikel).WithMany()
                .HasForeignKey(x => x.QUALANORType);
        }

        private void OnModelCreatingEntity_Spulenlieferung(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Spulenlieferung> e)
        {
            // The entity is read from a table whose name differs from the class name.
            e.ToTable("SpulenlieferungPlusMaterialBezeichnungKunde", "dbo");
            // A coil can appear in many deliveries, so only the pair of coil number and movement
            // number identifies one row.
            e.HasKey(a => new { a.Spulennummer, a.Bewegungsnummer });
            e.Property(a => a.Spulennummer).IsRequired();
            e.Property(a => a.Bewegungsnummer).IsRequired();
            e.Ignore(x => x.Status);
            e.Property(x => x.StatusString).HasColumnName("Status");
            e.HasRequired(x => x.Spule).WithMany(x => x.Spulenlieferungen)
                .HasForeignKey(x => x.Spulennummer);
            // The delivery address, the supplier and the current coil location may be null; the
            // coil and the customer are required.
            e.HasOptional(x => x.LieferanschriftAdresse).WithMany()
                .HasForeignKey(x => x.LieferanschriftAdresse_ID);
            // The customer sees these rows through SpulenlieferungenAlsKunde, keyed by
            // KundennummerKunde.
            e.HasRequired(x => x.Kunde).WithMany(x => x.SpulenlieferungenAlsKunde)
                .HasForeignKey(x => x.KundennummerKunde);
            e.HasOptional(x => x.Lieferant).WithMany()
                .HasForeignKey(x => x.KundennummerLieferant);
            e.HasOptional(x => x.AktuellerSpulenstandort).WithMany()
                .HasForeignKey(x => x.AktuellerSpulenstandort_ID);
        }
    }
}
