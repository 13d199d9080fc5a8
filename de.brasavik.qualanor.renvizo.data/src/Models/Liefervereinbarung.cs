/*
 * Root of a chain: belongs to a Kunde by Kundennummer and holds
 * LiefervereinbarungSpulendurchmesserPosition children, which hold Liefervereinbarungsposition
 * records, which in turn hold Lieferoption records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Liefervereinbarung : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public string Kundennummer { get; set; }
		public virtual Kunde Kunde { get; set; }
		public virtual System.Collections.Generic.ICollection<LiefervereinbarungSpulendurchmesserPosition> SpulendurchmesserPositionen { get; set; }
	}
}
