/*
 * Links a Kunde, by Kundennummer, to a KundenArtikelnummer and a Bezeichnung, identified by its
 * own Guid ID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class KundeMaterialStammdaten : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public string Kundennummer { get; set; }
		public virtual Kunde Kunde { get; set; }
		public string KundenArtikelnummer { get; set; }
		public string Bezeichnung { get; set; }
	}
}
