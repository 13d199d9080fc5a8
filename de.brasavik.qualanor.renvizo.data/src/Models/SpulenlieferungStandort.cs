/*
 * Links a Spulenlieferung, by Spulennummer and Bewegungsnummer, to an Adresse at a DateTimeOffset,
 * with an optional AbstandZumLetztenStandortInMeter value and the recording system as an enum with
 * a string mirror.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class SpulenlieferungStandort : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public string Spulennummer { get; set; }
		public string Bewegungsnummer { get; set; }
		public virtual Spulenlieferung Spulenlieferung { get; set; }
		public Guid Adresse_ID { get; set; }
		public virtual Adresse Adresse { get; set; }
		public DateTimeOffset Datum { get; set; }
		/// <summary>
		/// Nullable: it stays null unless a value is set, and nothing in this class computes it.
		/// </summary>
		public int? AbstandZumLetztenStandortInMeter { get; set; }
		/// <summary>
		/// Stored in the ErfassendesSystem column; it parses case-insensitively and throws on an unknown system name.
		/// </summary>
		public string ErfassendesSystemString { get { return ErfassendesSystem.ToString(); } set { ErfassendesSystem = (SpulenlieferungStandortErfassendesSystem)Enum.Parse(typeof(SpulenlieferungStandortErfassendesSystem), value, true); } }
		public SpulenlieferungStandortErfassendesSystem ErfassendesSystem { get; set; }
	}
}
