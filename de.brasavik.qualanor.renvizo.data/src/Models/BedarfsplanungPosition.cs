/*
 * One line of a Bedarfsplanung, joined by Bedarfsplanung_ID, with QUALANORType paired to Artikel
 * and Jahr, KW and Menge as plain integers with no range checks.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class BedarfsplanungPosition : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public Guid Bedarfsplanung_ID { get; set; }
		public virtual Bedarfsplanung Bedarfsplanung { get; set; }
		public string QUALANORType { get; set; }
		public virtual Artikel Artikel { get; set; }
		public int Jahr { get; set; }
		public int KW { get; set; }
		public int Menge { get; set; }
	}
}
