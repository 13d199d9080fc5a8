/*
 * One entry under a Liefervereinbarungsposition, joined by Liefervereinbarungsposition_ID, with
 * QUALANORType paired to Artikel, a HasLieferfreigabe flag and an integer Prioritaet; nothing here
 * orders or validates priorities.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Lieferoption : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public Guid Liefervereinbarungsposition_ID { get; set; }
		public virtual Liefervereinbarungsposition Liefervereinbarungsposition { get; set; }
		public string QUALANORType { get; set; }
		public virtual Artikel Artikel { get; set; }
		public bool HasLieferfreigabe { get; set; }
		public int Prioritaet { get; set; }
	}
}
