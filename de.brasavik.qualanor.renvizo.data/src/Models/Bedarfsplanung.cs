/*
 * Entity holding a Datum for a Kunde referenced through Kundennummer, and owning
 * BedarfsplanungPosition rows that point back through Bedarfsplanung_ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Bedarfsplanung : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public DateTime Datum { get; set; }
		public string Kundennummer { get; set; }
		public virtual Kunde Kunde { get; set; }
		public virtual System.Collections.Generic.ICollection<BedarfsplanungPosition> Positionen { get; set; }
	}
}
