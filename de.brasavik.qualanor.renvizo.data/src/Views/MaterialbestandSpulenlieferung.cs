/*
 * Flat row type with a string PrimaryKey, Spule, Kunde and Projekt references, material and
 * Wickelgut text fields, decimal Menge and Restlaenge with an Einheit string, Status and date
 * fields, and StandortPLZ with StandortLand_ID.
 */
using de.brasavik.qualanor.renvizo.data.Models;
using System;

namespace de.brasavik.qualanor.renvizo.data.Views
{
	public class MaterialbestandSpulenlieferung
	{
		public string PrimaryKey { get; set; }
		public string Spulennummer { get; set; }
		public virtual Spule Spule { get; set; }
		public string Bewegungsnummer { get; set; }
		public string KundennummerKunde { get; set; }
		public virtual Kunde Kunde { get; set; }
		public string MaterialArtikelNrKunde { get; set; }
		public string MaterialBezeichnungKunde { get; set; }
		public string Wickelgut { get; set; }
		public string WickelgutBezeichnung1 { get; set; }
		public string WickelgutBezeichnung2 { get; set; }
		public decimal Menge { get; set; }
		public decimal Restlaenge { get; set; }
		public string Einheit { get; set; }
		public Guid? Projekt_ID { get; set; }
		/// <summary>
		/// Not virtual, unlike Spule and Kunde, so a lazy-loading proxy will not load Projekt on
		/// access; only Projekt_ID is filled from the row.
		/// </summary>
		public Projekt Projekt { get; set; }
		public DateTime? Freimeldungsdatum { get; set; }
		public string Status { get; set; }
		public DateTime BeginnMietzeit { get; set; }
		public DateTime BeginnKurzVorAblaufLeihzeit { get; set; }
		public string StandortPLZ { get; set; }
		public string StandortLand_ID { get; set; }
	}
}
