/*
 * Shares PrimaryKey, Spulennummer, Bewegungsnummer and many field names with
 * MaterialbestandSpulenlieferung, but adds MaterialType, QUALANORType, Auftraggeber,
 * Weitermeldungsdatum, Projektbezeichnung, the last Verbrauch with its date and StandortOrt, and
 * keeps only Kunde as a navigation property.
 */
using de.brasavik.qualanor.renvizo.data.Models;
using System;

namespace de.brasavik.qualanor.renvizo.data.Views
{
	public class MaterialbestandSpulenlieferungDetails
	{
		public string PrimaryKey { get; set; }
		public string Spulennummer { get; set; }
		public string Bewegungsnummer { get; set; }
		public string MaterialType { get; set; }
		public string WickelgutBezeichnung1 { get; set; }
		public string WickelgutBezeichnung2 { get; set; }
		public string MaterialArtikelNrKunde { get; set; }
		public string MaterialBezeichnungKunde { get; set; }
		public string QUALANORType { get; set; }
		public decimal Restlaenge { get; set; }
		public string KundennummerKunde { get; set; }
		public virtual Kunde Kunde { get; set; }
		public string Auftraggeber { get; set; }
		public DateTime? Weitermeldungsdatum { get; set; }
		public DateTime? Freimeldungsdatum { get; set; }
		public string Status { get; set; }
		public DateTime BeginnMietzeit { get; set; }
		public DateTime BeginnKurzVorAblaufLeihzeit { get; set; }
		public Guid? Projekt_ID { get; set; }
		public string Projektbezeichnung { get; set; }
		/// <summary>
		/// Both LetzterVerbrauch fields are nullable and nothing here ties them, so either may be
		/// null on its own.
		/// </summary>
		public decimal? LetzterVerbrauch { get; set; }
		public DateTimeOffset? LetzterVerbrauchDatum { get; set; }
		public string StandortPLZ { get; set; }
		public string StandortOrt { get; set; }
		public string StandortLand { get; set; }
	}
}
