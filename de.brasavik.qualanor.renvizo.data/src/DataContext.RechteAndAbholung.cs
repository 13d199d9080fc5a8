/*
 * Configures the Entity Framework 6 mapping for several entities of the partial DataContext, with
 * one private method per entity that receives the EntityTypeConfiguration for its type. Every
 * method maps its entity to a table of the same name in the dbo schema and sets its key. Most use
 * a database-generated identity ID, while the Materialbestand and Freimeldung types use a
 * PrimaryKey property or composite keys. Where a status or system value is held in an ignored
 * property, a string property is mapped to the column of that name instead. The methods share no
 * state and only record configuration, which takes effect only if they run while the model is
 * being built.
 */
namespace de.brasavik.qualanor.renvizo.data
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;
    using System.Data.Entity.ModelConfiguration.Conventions;
    using System.ComponentModel.DataAnnotations.Schema;
    using de.brasavik.qualanor.renvizo.data.Views;
    using de.brasavik.qualanor.renvizo.data.Models;
    using de.brasavik.qualanor.renvizo.data.Models.Auth;

	public partial class DataContext : System.Data.Entity.DbContext
	{
        #region OnModelCreatingEntity_SpulenlieferungStandort()

		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="SpulenlieferungStandort" />.
		/// </summary>
		private void OnModelCreatingEntity_SpulenlieferungStandort(EntityTypeConfiguration<SpulenlieferungStandort> e)
		{
			e.ToTable("SpulenlieferungStandort", "dbo");

			e.HasKey(a => a.ID);

			// Identity means the database assigns ID on insert and EF reads it back, so a value
			// set in code before saving is not written.
			e.Property(a => a.ID)
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity)
				.IsRequired();

			// Properties, die nicht gespeichert werden.
			e.Ignore(x => x.ErfassendesSystem);

			// Properties (die, die wir brauchen).
			e.Property(x => x.ErfassendesSystemString)
				.HasColumnName("ErfassendesSystem");

			// Navigation Properties
			e.HasRequired(x => x.Spulenlieferung)
				.WithMany(x => x.SpulenlieferungStandorte)
				.HasForeignKey(x => new { x.Spulennummer, x.Bewegungsnummer })
			;

			// WithMany() without an argument declares no inverse collection, so an Adresse cannot
			// navigate back to its SpulenlieferungStandort rows.
			e.HasRequired(x => x.Adresse)
				.WithMany()
				.HasForeignKey(x => x.Adresse_ID);
		}

        #endregion

        #region OnModelCreatingEntity_UserCredits()

		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="UserCredits" />.
		/// </summary>
		private void OnModelCreatingEntity_UserCredits(EntityTypeConfiguration<UserCredits> e)
		{
			e.ToTable("UserCredits", "dbo");

			e.HasKey(a => a.ID);

			e.Property(a => a.ID)
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity)
				.IsRequired();

			// Navigation Properties
			e.HasRequired(x => x.User)
				.WithMany(x => x.UserCredits)
				.HasForeignKey(x => x.User_SID);

			// Optional, so UserCreated_SID may be null and such credits simply have no
			// UserCreatedBy user.
			e.HasOptional(x => x.UserCreatedBy)
				.WithMany(x => x.UserCreditsCreatedBy)
				.HasForeignKey(x => x.UserCreated_SID);

			// Each credit row links one user, one Anwendungsrecht and one Kunde, and all three
			// foreign keys must be set for an insert to succeed.
			e.HasRequired(x => x.Anwendungsrecht)
				.WithMany(x => x.UserCredits)
				.HasForeignKey(x => x.Anwendungsrecht_ID);

			e.HasRequired(x => x.Kunde)
				.WithMany(x => x.UserCredits)
				.HasForeignKey(x => x.Kundennummer);
		}

		#endregion
		#region OnModelCreatingEntity_Berechtigungsanfrage()

		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="Berechtigungsanfrage" />.
		/// Selbstauskunftsformular vom Kunden.
		/// </summary>
		private void OnModelCreatingEntity_Berechtigungsanfrage(EntityTypeConfiguration<Berechtigungsanfrage> e)
		{
			e.ToTable("Berechtigungsanfrage", "dbo");

			e.HasKey(a => a.ID);

			e.Property(a => a.ID)
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity)
				.IsRequired();

			// Properties (die, die nicht gespeichert werden).
			e.Ignore(x => x.Status);

			// Properties (die, die wir brauchen).
			e.Property(x => x.StatusString)
				.HasColumnName("Status");

			// Navigation Properties
			e.HasRequired(x => x.User)
				.WithMany(x => x.Berechtigungsanfragen)
				.HasForeignKey(x => x.User_SID);

			// Kunde gets no inverse collection here, unlike User whose Berechtigungsanfragen
			// collection is filled through this relationship.
			e.HasRequired(x => x.Kunde)
				.WithMany()
				.HasForeignKey(x => x.Kundennummer);

			// A null BearbeitetDurch_SID leaves the request without a BearbeitetDurch user.
			e.HasOptional(x => x.BearbeitetDurch)
				.WithMany()
				.HasForeignKey(x => x.BearbeitetDurch_SID);
		}

		#endregion
		#region OnModelCreatingEntity_Anwendungsrecht()

		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="Anwendungsrecht" />.
		/// </summary>
		private void OnModelCreatingEntity_Anwendungsrecht(EntityTypeConfiguration<Anwendungsrecht> e)
		{
			// Only the key is configured, so all other columns follow EF's default conventions.
			e.ToTable("Anwendungsrecht", "dbo");

			e.HasKey(a => a.ID);

			e.Property(a => a.ID)
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity)
				.IsRequired();
		}

        #endregion

        #region OnModelCreatingEntity_MaterialbestandSpulenlieferung()

		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="MaterialbestandSpulenlieferung" />.
		/// </summary>
		private void OnModelCreatingEntity_MaterialbestandSpulenlieferung(EntityTypeConfiguration<MaterialbestandSpulenlieferung> e)
		{
			e.ToTable("MaterialbestandSpulenlieferung", "dbo");

			// The anonymous type has one member, so this is a single-column key on PrimaryKey, not
			// a composite key.
			e.HasKey(a => new { a.PrimaryKey });

			// Spulennummer is also the foreign key to Spule below, and IsRequired makes it
			// non-nullable.
			e.Property(a => a.Spulennummer).IsRequired();
			e.Property(a => a.Bewegungsnummer).IsRequired();

			e.HasRequired(x => x.Spule)
				.WithMany()
				.HasForeignKey(x => x.Spulennummer);

			e.HasRequired(x => x.Kunde)
				.WithMany()
				.HasForeignKey(x => x.KundennummerKunde);

			// Optional, so Projekt_ID may be null for stock entries without a project.
			e.HasOptional(x => x.Projekt)
				.WithMany()
				.HasForeignKey(x => x.Projekt_ID);
		}

        #endregion

        #region OnModelCreatingEntity_MaterialbestandSpulenlieferungDetails()

		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="MaterialbestandSpulenlieferungDetails" />.
		/// </summary>
		private void OnModelCreatingEntity_MaterialbestandSpulenlieferungDetails(EntityTypeConfiguration<MaterialbestandSpulenlieferungDetails> e)
		{
			e.ToTable("MaterialbestandSpulenlieferungDetails", "dbo");

			// No identity option is set, so PrimaryKey values come from the stored data rather
			// than being generated on insert through this mapping.
			e.HasKey(a => a.PrimaryKey);

			e.HasRequired(x => x.Kunde)
				.WithMany()
				.HasForeignKey(x => x.KundennummerKunde);
		}

        #endregion

		#region OnModelCreatingEntity_Abholadresse()
		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="Abholadresse" />.
		/// </summary>
		private void OnModelCreatingEntity_Abholadresse(EntityTypeConfiguration<Abholadresse> e)
		{
			e.ToTable("Abholadresse", "dbo");
			e.HasKey(a => a.ID);
			e.Property(a => a.ID)
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity)
				.IsRequired();

			// Properties, die nicht gespeichert werden.
			e.Ignore(x => x.Status);

			// Properties, die gespeichert, aber umbenannt werden müssen.
			e.Property(x => x.StatusString)
				.HasColumnName("Status");
			
			// Navigation Properties
			e.HasRequired(x => x.Adresse)
				.WithMany()
				.HasForeignKey(x => x.Adresse_ID);

			// Unlike Adresse, the User link is optional, so User_SID may be null.
			e.HasOptional(x => x.User)
				.WithMany()
				.HasForeignKey(x => x.User_SID);
		}
        #endregion
		#region OnModelCreatingEntity_Ladehilfe()
		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="Ladehilfe" />.
		/// </summary>
		private void OnModelCreatingEntity_Ladehilfe(EntityTypeConfiguration<Ladehilfe> e)
		{
			e.ToTable("Ladehilfe", "dbo");
			e.HasKey(a => a.ID);
			e.Property(a => a.ID)
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity)
				.IsRequired();
		}
        #endregion

		#region OnModelCreatingEntity_FreimeldungRegistrierungPlzFehler()
		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="FreimeldungRegistrierungPlzFehler" />.
		/// </summary>
		private void OnModelCreatingEntity_FreimeldungRegistrierungPlzFehler(EntityTypeConfiguration<FreimeldungRegistrierungPlzFehler> entity)
		{
			entity.ToTable("FreimeldungRegistrierungPlzFehler", "dbo");
			// The key is the pair Kundennummer and Datum; two error rows for customer "123" with
			// the same Datum collide on the key, while differing Datum values are separate rows.
			entity.HasKey(model => new { model.Kundennummer, model.Datum });
			// Kundennummer is part of the key, so it is required and limited to 10 characters.
			entity.Property(model => model.Kundennummer).IsRequired().HasMaxLength(10);
			// PlzEingabe shares the 10-character limit; longer input fails when saved.
			entity.Property(model => model.PlzEingabe).IsRequired().HasMaxLength(10);
			entity.Property(model => model.Datum).IsRequired();
		}
		#endregion
		#region OnModelCreatingEntity_FreimeldungRegistrierungSperre()
		/// <summary>
		/// Erstellt die Entitdaten-Zuordnung für <see cref="FreimeldungRegistrierungSperre" />.
		/// </summary>
		private void OnModelCreatingEntity_FreimeldungRegistrierungSperre(EntityTypeConfiguration<FreimeldungRegistrierungSperre> entity)
		{
			entity.ToTable("FreimeldungRegistrierungSperre", "dbo");
			// A customer can hold several lock rows as long as each has a different GesperrtBis
			// value.
			entity.HasKey(model => new { model.Kundennummer, model.GesperrtBis });
			entity.Property(model => model.Kundennummer).IsRequired().HasMaxLength(10);
			entity.Property(model => model.GesperrtBis).IsRequired();
		}
		#endregion
	}
}
