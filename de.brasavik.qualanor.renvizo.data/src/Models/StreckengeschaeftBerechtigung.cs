/*
 * Links one Leistungsempfaenger Kunde, by LeistungsempfaengerKundennummer, to a collection of
 * Kunde records held in Auftraggeber.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class StreckengeschaeftBerechtigung : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public string LeistungsempfaengerKundennummer { get; set; }
		public virtual Kunde Leistungsempfaenger { get; set; }
		public virtual System.Collections.Generic.ICollection<Kunde> Auftraggeber { get; set; }
	}
}
