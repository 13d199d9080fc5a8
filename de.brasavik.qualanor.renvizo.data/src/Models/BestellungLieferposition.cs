/*
 * Entity for one BestellungBestellposition, joined by Bestellposition_ID, carrying its own
 * Bestellmenge next to Liefermenge, a Lieferdatum and Lieferscheinnummer; nothing here compares
 * the two quantities.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class BestellungLieferposition : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public Guid Bestellposition_ID { get; set; }
		public virtual BestellungBestellposition Bestellposition { get; set; }
		public string QUALANORType { get; set; }
		public virtual Artikel Artikel { get; set; }
		public int Liefermenge { get; set; }
		public int Bestellmenge { get; set; }
		public DateTime Lieferdatum { get; set; }
		public string Lieferscheinnummer { get; set; }
	}
}
