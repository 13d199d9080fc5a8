/*
 * Entry under a LiefervereinbarungSpulendurchmesserPosition, joined by
 * SpulendurchmesserPosition_ID, with QUALANORType paired to Artikel and a collection of
 * Lieferoption records that point back to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Liefervereinbarungsposition : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public Guid SpulendurchmesserPosition_ID { get; set; }
		public virtual LiefervereinbarungSpulendurchmesserPosition SpulendurchmesserPosition { get; set; }
		public string QUALANORType { get; set; }
		public virtual Artikel Artikel { get; set; }
		public virtual System.Collections.Generic.ICollection<Lieferoption> Lieferoptionen { get; set; }
	}
}
