/*
 * Records a decimal Verbrauch at a DateTimeOffset for a Spulenlieferung, next to Spulennummer and
 * Bewegungsnummer strings, with an optional Projekt through nullable Projekt_ID and a Bemerkung.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class MaterialverbrauchJournal : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public string Spulennummer { get; set; }
		public string Bewegungsnummer { get; set; }
		public virtual Spulenlieferung Spulenlieferung { get; set; }
		public DateTimeOffset Datum { get; set; }
		public decimal Verbrauch { get; set; }
		public Guid? Projekt_ID { get; set; }
		public virtual Projekt Projekt { get; set; }
		public string Bemerkung { get; set; }
	}
}
