/*
 * Sets up the Entity Framework 6 context for a SQL Server database. The constructors decide which
 * connection is used, whether the context disposes it, and which audit username it holds. The
 * DbSet properties expose the entity types for querying and saving. When EF first builds the model
 * it calls OnModelCreating, which turns off table-name pluralization, passes each entity's
 * configuration object to its own OnModelCreatingEntity_ method, and then declares the
 * many-to-many join tables. Constructors that take a string resolve it through GetConnection
 * before the base constructor runs, while those that take a DbConnection use it as given.
 */
using de.brasavik.qualanor.renvizo.data.Models;
using de.brasavik.qualanor.renvizo.data.Models.Auth;
using de.brasavik.qualanor.renvizo.data.Models.RALRANOR;
using de.brasavik.qualanor.renvizo.data.Views;
using System.Configuration;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace de.brasavik.qualanor.renvizo.data
{
	public partial class DataContext : DbContext
	{
		#region used for authorisation
		/// <summary>
		/// Audit username for this context instance. Only the two constructors that take a username
		/// assign it, so it is null after every other constructor, including the parameterless one.
		/// Being readonly, it cannot change after construction.
		/// </summary>
		private readonly string _username;

		#endregion

		/// <summary>
		/// Passes nothing to DbContext, so DbContext's own default lookup chooses the connection,
		/// GetConnection is not used, and _username stays null.
		/// </summary>
		public DataContext() : base() { }

		/// <summary>
		/// Chains to the two-argument string constructor with a null username, so the argument goes
		/// through GetConnection and the context owns the resulting connection.
		/// </summary>
		public DataContext(string nameOrConnectionString) : this(nameOrConnectionString, null) { }

		/// <summary>
		/// The chained constructor runs first and already sets both loading flags. The caller keeps
		/// ownership of the connection and has to dispose it, and _username is null.
		/// </summary>
		public DataContext(DbConnection connection) : this(connection, null)
		{
			Configuration.LazyLoadingEnabled = true;
		}

		/// <summary>
		/// same as DataContext(string nameOrConnectionString)
		/// where we want to simply insert audit username
		/// </summary>
		/// <param name="nameOrConnectionString"></param>
		/// <param name="username"></param>
		public DataContext(string nameOrConnectionString, string username) : base(GetConnection(nameOrConnectionString), contextOwnsConnection: true)
		{
			// GetConnection is evaluated before the base constructor runs, and
			// contextOwnsConnection: true makes disposing this context also dispose that
			// connection, since it was created here rather than by the caller. Lazy loading works
			// only through proxies, so both flags are switched on; virtual navigation properties
			// of tracked entities then load on first access.
			Configuration.LazyLoadingEnabled = true;
			Configuration.ProxyCreationEnabled = true;

			// Stored as given, with no null or empty check.
			_username = username;
		}

		/// <summary>
		/// same as DataContext(DbConnection connection)
		/// where we want to simply insert audit username
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="username"></param>
		public DataContext(DbConnection connection, string username) : base(connection, contextOwnsConnection: false)
		{
			// Same loading settings as the string constructor, but contextOwnsConnection: false
			// leaves the connection undisposed when the context is disposed, so the caller can
			// reuse it, for example across several contexts.
			Configuration.LazyLoadingEnabled = true;
			Configuration.ProxyCreationEnabled = true;

			_username = username;
		}
		/// <summary>
		/// Treats the argument first as a name in the application's connectionStrings configuration
		/// section and, only if no entry by that name exists, as a literal connection string. For
		/// example, an argument naming a configured entry yields that entry's string, while
		/// "Server=db;Database=X;Integrated Security=true" matches no name and is assigned
		/// unchanged.
		/// </summary>
		private static DbConnection GetConnection(string nameOrConnectionString)
		{
			string configuredConnectionString = ConfigurationManager.ConnectionStrings[nameOrConnectionString]?.ConnectionString;
			// The provider is fixed to SqlClient, so any providerName on the configuration entry
			// is ignored and the connection is always a SQL Server one.
			DbConnection dbConnection = DbProviderFactories.GetFactory("System.Data.SqlClient").CreateConnection();
			// Setting ConnectionString on a SqlConnection parses it at once, so a string that is
			// neither a configured name nor valid connection syntax fails here rather than at the
			// first query.
			dbConnection.ConnectionString = configuredConnectionString ?? nameOrConnectionString;
			// The connection is returned unopened; EF opens it when first needed.
			return dbConnection;
		}

		/// <summary>
		/// Each DbSet property puts its entity type in the model. The property name is only the
		/// accessor and does not set the table name.
		/// </summary>
		public DbSet<User> User { set; get; }
		public DbSet<UserDetails> UserDetails { set; get; }

		public DbSet<RALRANOR_Bedarfsplanung> RALRANOR_Bedarfsplanung { set; get; }
		public DbSet<RALRANOR_BedarfsplanungPosition> RALRANOR_BedarfsplanungPosition { set; get; }
		public DbSet<RALRANOR_BestellungAnsprechpartner> RALRANOR_BestellungAnsprechpartner { set; get; }
		public DbSet<RALRANOR_BestellungLieferanschrift> RALRANOR_BestellungLieferanschrift { set; get; }
		public DbSet<RALRANOR_Bestellung> RALRANOR_Bestellung { set; get; }
		public DbSet<RALRANOR_BestellungPosition> RALRANOR_BestellungPosition { set; get; }
		public DbSet<RALRANOR_OutboundTransaction> RALRANOR_OutboundTransaction { set; get; }
		public DbSet<RALRANOR_Kundennummersuche> RALRANOR_Kundennummersuche { set; get; }
		public DbSet<RALRANOR_Weitermeldung> RALRANOR_Weitermeldung { set; get; }
		public DbSet<RALRANOR_WeitermeldungPosition> RALRANOR_WeitermeldungPosition { set; get; }
		public DbSet<RALRANOR_Freimeldung> RALRANOR_Freimeldung { set; get; }
		public DbSet<RALRANOR_FreimeldungPosition> RALRANOR_FreimeldungPosition { set; get; }
		public DbSet<RALRANOR_FreimeldungFreimelder> RALRANOR_FreimeldungFreimelder { set; get; }
		public DbSet<RALRANOR_FreimeldungAbholdaten> RALRANOR_FreimeldungAbholdaten { set; get; }
		public DbSet<RALRANOR_FreimeldungLadehilfe> RALRANOR_FreimeldungLadehilfe { set; get; }

		public DbSet<Spule> Spule { set; get; }
		public DbSet<SpulenHersteller> SpulenHersteller { set; get; }
		public DbSet<Kunde> Kunde { set; get; }
		public DbSet<Artikel> Artikel { set; get; }
		public DbSet<Bestellung> Bestellung { set; get; }
		public DbSet<BestellungBestellposition> BestellungBestellposition { set; get; }
		public DbSet<BestellungLieferposition> BestellungLieferposition { set; get; }
		public DbSet<Liefervereinbarung> Liefervereinbarung { set; get; }
		public DbSet<LiefervereinbarungSpulendurchmesserPosition> LiefervereinbarungSpulendurchmesserPosition { set; get; }

		public DbSet<Liefervereinbarungsposition> Liefervereinbarungsposition { set; get; }
		public DbSet<Lieferoption> Lieferoption { set; get; }
		public DbSet<StreckengeschaeftBerechtigung> StreckengeschaeftBerechtigung { set; get; }
		public DbSet<Lieferanschrift> Lieferanschrift { set; get; }
		public DbSet<Meldeanschrift> Meldeanschrift { set; get; }
		public DbSet<Bedarfsplanung> Bedarfsplanung { set; get; }
		public DbSet<BedarfsplanungPosition> BedarfsplanungPosition { set; get; }
		public DbSet<QuittungParameter> QuittungParameter { set; get; }
		public DbSet<QuittungTextsatz> QuittungTextsatz { set; get; }
		public DbSet<Seriennummer> Seriennummer { set; get; }
		public DbSet<Spulenlieferung> Spulenlieferung { set; get; }
		public DbSet<SpulenlieferungStandort> SpulenlieferungStandort { set; get; }
		/// <summary>
		/// The property name UmsatzSystemspulen differs from the entity type name. Code uses the
		/// property name, while table mapping follows the type and its configuration.
		/// </summary>
		public DbSet<UmsatzSystemspule> UmsatzSystemspulen { set; get; }
		public DbSet<GelieferteSpule> GelieferteSpulen { set; get; }
		public DbSet<Rueckgabeverhalten> Rueckgabeverhalten { set; get; }
		public DbSet<Adresse> Adresse { set; get; }
		public DbSet<PLZKoordinaten> PLZKoordinaten { set; get; }

		public DbSet<UserCredits> UserCredits { set; get; }
		public DbSet<Berechtigungsanfrage> Berechtigungsanfrage { set; get; }
		public DbSet<Anwendungsrecht> Anwendungsrecht { set; get; }

		public DbSet<Benutzerverwaltung> Benutzerverwaltung { set; get; }
		public DbSet<AktuellerSpulenlieferungStandort> AktuellerSpulenlieferungStandort { set; get; }

		public DbSet<Anwendungsrechtverwaltung> Anwendungsrechtverwaltung { set; get; }
		public DbSet<Kundenrechtverwaltung> Kundenrechtverwaltung { set; get; }

		public DbSet<Land> Land { set; get; }

		public DbSet<Postleitzahl> Postleitzahl { set; get; }

		public DbSet<Projekt> Projekt { set; get; }
		public DbSet<ProjektSpule> ProjektSpule { set; get; }
		public DbSet<ProjektGeoRadius> ProjektGeoRadius { set; get; }

		public DbSet<KundeMaterialStammdaten> KundenMaterialStammdaten { set; get; }
		public DbSet<MaterialverbrauchJournal> MaterialverbrauchJournal { set; get; }

		public DbSet<MaterialbestandSpulenlieferung> MaterialbestandSpulenlieferung { set; get; }
		public DbSet<MaterialbestandSpulenlieferungDetails> MaterialbestandSpulenlieferungDetails { set; get; }

		public DbSet<Abholadresse> Abholadresse { set; get; }
		public DbSet<Ladehilfe> Ladehilfe { set; get; }

		public DbSet<FreimeldungRegistrierungPlzFehler> FreimeldungRegistrierungPlzFehler { set; get; }
		public DbSet<FreimeldungRegistrierungSperre> FreimeldungRegistrierungSperre { set; get; }
		public DbSet<UserCreditsXUserCreditsByKundennummerAnwendungsrecht> UserCreditsXUserCreditsByKundennummerAnwendungsrecht { set; get; }
		public DbSet<WebfreimeldungMigration> WebfreimeldungMigration { set; get; }
		public DbSet<WebfreimeldungAbholadresse> WebfreimeldungAbholadresse { set; get; }

		protected override void OnModelCreating(DbModelBuilder modelBuilder)
		{
			// Without this, EF would give each table an English plural of the entity name. With
			// the convention removed, table names match entity class names unless a configuration
			// method sets another.
			modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

			// Each modelBuilder.Entity<T>() call returns the configuration for T, which the
			// matching OnModelCreatingEntity_ method fills in. Calling Entity<T>() again for the
			// same type works on the same underlying configuration, which is why the join-table
			// mappings below can add to it.
			OnModelCreatingEntity_User(modelBuilder.Entity<User>());
			OnModelCreatingEntity_UserDetails(modelBuilder.Entity<UserDetails>());

			OnModelCreatingEntity_RALRANOR_Bedarfsplanung(modelBuilder.Entity<RALRANOR_Bedarfsplanung>());
			OnModelCreatingEntity_RALRANOR_BedarfsplanungPosition(modelBuilder.Entity<RALRANOR_BedarfsplanungPosition>());
			OnModelCreatingEntity_RALRANOR_BestellungAnsprechpartner(modelBuilder.Entity<RALRANOR_BestellungAnsprechpartner>());
			OnModelCreatingEntity_RALRANOR_BestellungLieferanschrift(modelBuilder.Entity<RALRANOR_BestellungLieferanschrift>());
			OnModelCreatingEntity_RALRANOR_Bestellung(modelBuilder.Entity<RALRANOR_Bestellung>());
			OnModelCreatingEntity_RALRANOR_BestellungPosition(modelBuilder.Entity<RALRANOR_BestellungPosition>());
			OnModelCreatingEntity_RALRANOR_OutboundTransaction(modelBuilder.Entity<RALRANOR_OutboundTransaction>());
			OnModelCreatingEntity_RALRANOR_Kundennummersuche(modelBuilder.Entity<RALRANOR_Kundennummersuche>());
			OnModelCreatingEntity_RALRANOR_Weitermeldung(modelBuilder.Entity<RALRANOR_Weitermeldung>());
			OnModelCreatingEntity_RALRANOR_WeitermeldungPosition(modelBuilder.Entity<RALRANOR_WeitermeldungPosition>());
			OnModelCreatingEntity_RALRANOR_Freimeldung(modelBuilder.Entity<RALRANOR_Freimeldung>());
			OnModelCreatingEntity_RALRANOR_Freimeldung_Position(modelBuilder.Entity<RALRANOR_FreimeldungPosition>());
			OnModelCreatingEntity_RALRANOR_Freimeldung_Freimelder(modelBuilder.Entity<RALRANOR_FreimeldungFreimelder>());
            // RALRANOR_FreimeldungKundendaten has no DbSet property but still enters the model through
            // this call. Query it with Set<RALRANOR_FreimeldungKundendaten>(). LandBezeichnung below
            // works the same way.
            OnModelCreatingEntity_RALRANOR_Freimeldung_Kundendaten(modelBuilder.Entity<RALRANOR_FreimeldungKundendaten>());
			OnModelCreatingEntity_RALRANOR_Freimeldung_Abholdaten(modelBuilder.Entity<RALRANOR_FreimeldungAbholdaten>());
			OnModelCreatingEntity_RALRANOR_Freimeldung_Ladehilfe(modelBuilder.Entity<RALRANOR_FreimeldungLadehilfe>());

			OnModelCreatingEntity_Spule(modelBuilder.Entity<Spule>());
			OnModelCreatingEntity_Kunde(modelBuilder.Entity<Kunde>());
			OnModelCreatingEntity_Artikel(modelBuilder.Entity<Artikel>());
			OnModelCreatingEntity_Bestellung(modelBuilder.Entity<Bestellung>());
			OnModelCreatingEntity_BestellungBestellposition(modelBuilder.Entity<BestellungBestellposition>());
			OnModelCreatingEntity_BestellungLieferposition(modelBuilder.Entity<BestellungLieferposition>());

			OnModelCreatingEntity_Liefervereinbarung(modelBuilder.Entity<Liefervereinbarung>());
			OnModelCreatingEntity_LiefervereinbarungSpulendurchmesserPosition(modelBuilder.Entity<LiefervereinbarungSpulendurchmesserPosition>());
			OnModelCreatingEntity_Liefervereinbarungsposition(modelBuilder.Entity<Liefervereinbarungsposition>());
			OnModelCreatingEntity_Lieferoption(modelBuilder.Entity<Lieferoption>());
			OnModelCreatingEntity_StreckengeschaeftBerechtigung(modelBuilder.Entity<StreckengeschaeftBerechtigung>());
			OnModelCreatingEntity_Lieferanschrift(modelBuilder.Entity<Lieferanschrift>());
			OnModelCreatingEntity_Meldeanschrift(modelBuilder.Entity<Meldeanschrift>());
			OnModelCreatingEntity_Bedarfsplanung(modelBuilder.Entity<Bedarfsplanung>());
			OnModelCreatingEntity_BedarfsplanungPosition(modelBuilder.Entity<BedarfsplanungPosition>());
			OnModelCreatingEntity_QuittungParameter(modelBuilder.Entity<QuittungParameter>());
			OnModelCreatingEntity_QuittungTextsatz(modelBuilder.Entity<QuittungTextsatz>());
			OnModelCreatingEntity_Seriennummer(modelBuilder.Entity<Seriennummer>());
			OnModelCreatingEntity_Spulenlieferung(modelBuilder.Entity<Spulenlieferung>());
			OnModelCreatingEntity_SpulenlieferungStandort(modelBuilder.Entity<SpulenlieferungStandort>());
			OnModelCreatingEntity_UmsatzSystemspule(modelBuilder.Entity<UmsatzSystemspule>());
			OnModelCreatingEntity_GelieferteSpule(modelBuilder.Entity<GelieferteSpule>());
			OnModelCreatingEntity_Rueckgabeverhalten(modelBuilder.Entity<Rueckgabeverhalten>());
			OnModelCreatingEntity_Adresse(modelBuilder.Entity<Adresse>());
			OnModelCreatingEntity_SpulenHersteller(modelBuilder.Entity<SpulenHersteller>());

			OnModelCreatingEntity_PLZKoordinaten(modelBuilder.Entity<PLZKoordinaten>());

			OnModelCreatingEntity_Land(modelBuilder.Entity<Land>());
			OnModelCreatingEntity_LandBezeichnung(modelBuilder.Entity<LandBezeichnung>());

			OnModelCreatingEntity_Postleitzahl(modelBuilder.Entity<Postleitzahl>());

			OnModelCreatingEntity_UserCredits(modelBuilder.Entity<UserCredits>());
			OnModelCreatingEntity_Berechtigungsanfrage(modelBuilder.Entity<Berechtigungsanfrage>());
			OnModelCreatingEntity_Anwendungsrecht(modelBuilder.Entity<Anwendungsrecht>());


			OnModelCreatingEntity_Benutzerverwaltung(modelBuilder.Entity<Benutzerverwaltung>());
			OnModelCreatingEntity_AktuellerSpulenlieferungStandort(modelBuilder.Entity<AktuellerSpulenlieferungStandort>());
			OnModelCreatingEntity_Anwendungsrechtverwaltung(modelBuilder.Entity<Anwendungsrechtverwaltung>());
			OnModelCreatingEntity_Kundenrechtverwaltung(modelBuilder.Entity<Kundenrechtverwaltung>());

			OnModelCreatingEntity_Projekt(modelBuilder.Entity<Projekt>());
			OnModelCreatingEntity_ProjektSpule(modelBuilder.Entity<ProjektSpule>());
			OnModelCreatingEntity_ProjektGeoRadius(modelBuilder.Entity<ProjektGeoRadius>());

			OnModelCreatingEntity_KundeMaterialStammdaten(modelBuilder.Entity<KundeMaterialStammdaten>());
			OnModelCreatingEntity_MaterialverbrauchJournal(modelBuilder.Entity<MaterialverbrauchJournal>());

			OnModelCreatingEntity_MaterialbestandSpulenlieferung(modelBuilder.Entity<MaterialbestandSpulenlieferung>());
			OnModelCreatingEntity_MaterialbestandSpulenlieferungDetails(modelBuilder.Entity<MaterialbestandSpulenlieferungDetails>());

			OnModelCreatingEntity_Abholadresse(modelBuilder.Entity<Abholadresse>());
			OnModelCreatingEntity_Ladehilfe(modelBuilder.Entity<Ladehilfe>());

			OnModelCreatingEntity_FreimeldungRegistrierungPlzFehler(modelBuilder.Entity<FreimeldungRegistrierungPlzFehler>());
			OnModelCreatingEntity_FreimeldungRegistrierungSperre(modelBuilder.Entity<FreimeldungRegistrierungSperre>());
			OnModelCreatingEntity_UserCreditsXUserCreditsByKundennummerAnwendungsrecht(modelBuilder.Entity<UserCreditsXUserCreditsByKundennummerAnwendungsrecht>());
			OnModelCreatingEntity_WebfreimeldungMigration(modelBuilder.Entity<WebfreimeldungMigration>());
			OnModelCreatingEntity_WebfreimeldungAbholadresse(modelBuilder.Entity<WebfreimeldungAbholadresse>());

			// A many-to-many link with no navigation back, since WithMany() is empty. EF keeps the
			// link rows in join table AbholadresseKunde. Its Abholadresse_ID column points at this
			// entity's key, because the left key is the side HasMany is called on, and its
			// Kundennummer column points at the related entity's key. Adding an item to Kunden and
			// saving inserts one such row.
			modelBuilder.Entity<Abholadresse>().HasMany(s => s.Kunden).WithMany().Map(cs =>
			{
				cs.MapLeftKey("Abholadresse_ID");
				cs.MapRightKey("Kundennummer");
				cs.ToTable("AbholadresseKunde");
			});

			// Same pattern for Ladehilfen, using join table AbholadresseLadehilfe. The two join
			// tables are independent, so an Abholadresse's Kunden and Ladehilfen are stored
			// separately.
			modelBuilder.Entity<Abholadresse>().HasMany(s => s.Ladehilfen).WithMany().Map(cs =>
			{
				cs.MapLeftKey("Abholadresse_ID");
				cs.MapRightKey("Ladehilfe_ID");
				cs.ToTable("AbholadresseLadehilfe");
			});

			// This relationship has navigation on both sides, Kunden and Lieferanschriften, so
			// this one mapping serves both, and both collections read and write rows in
			// LieferanschriftKunde. Configuring it again from the other side with different names
			// would make the model conflict.
			modelBuilder.Entity<Lieferanschrift>()
				.HasMany(x => x.Kunden)
				.WithMany(x => x.Lieferanschriften)
				.Map(x =>
				{
					x.MapLeftKey("Lieferanschrift_ID");
					x.MapRightKey("Kundennummer");
					x.ToTable("LieferanschriftKunde");
				});

			// Meldeanschrift has two separate many-to-many links whose right key column is named
			// Kundennummer in both cases. They stay distinct only because each uses its own join
			// table, so the same Kundennummer can appear as both Versender and Leistungsempfaenger
			// of one Meldeanschrift.
			modelBuilder.Entity<Meldeanschrift>()
				.HasMany(x => x.Versender)
				.WithMany(x => x.MeldeanschriftenVersender)
				.Map(x =>
				{
					x.MapLeftKey("Meldeanschrift_ID");
					x.MapRightKey("Kundennummer");
					x.ToTable("MeldeanschriftVersender");
				});

			// Unlike Versender, this link has no inverse collection on the related type.
			modelBuilder.Entity<Meldeanschrift>()
				.HasMany(x => x.Leistungsempfaenger)
				.WithMany()
				.Map(x =>
				{
					x.MapLeftKey("Meldeanschrift_ID");
					x.MapRightKey("Kundennummer");
					x.ToTable("MeldeanschriftLeistungsempfaenger");
				});

			// The right key column is named AuftraggeberKundennummer rather than Kundennummer, so
			// queries against StreckengeschaeftBerechtigungAuftraggeber must use that name. The
			// inverse collection is StreckengeschaeftBerechtigungAlsAuftraggeber.
			modelBuilder.Entity<StreckengeschaeftBerechtigung>()
				.HasMany(x => x.Auftraggeber)
				.WithMany(x => x.StreckengeschaeftBerechtigungAlsAuftraggeber)
				.Map(x =>
				{
					x.MapLeftKey("StreckengeschaeftBerechtigung_ID");
					x.MapRightKey("AuftraggeberKundennummer");
					x.ToTable("StreckengeschaeftBerechtigungAuftraggeber");
				});
		}
	}
}
