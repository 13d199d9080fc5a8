/*
 * Middle level between its Liefervereinbarung, joined by Liefervereinbarung_ID, and its
 * Liefervereinbarungsposition children; Spulendurchmesser is a plain integer with no unit or range
 * enforced here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class LiefervereinbarungSpulendurchmesserPosition : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public Guid Liefervereinbarung_ID { get; set; }
		public virtual Liefervereinbarung Liefervereinbarung { get; set; }
		public int Spulendurchmesser { get; set; }
		public virtual System.Collections.Generic.ICollection<Liefervereinbarungsposition> Liefervereinbarungspositionen { get; set; }
	}
}
