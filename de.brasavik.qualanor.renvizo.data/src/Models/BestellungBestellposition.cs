/*
 * Line of a Bestellung, joined by the string Bestellnummer, with a Position number, QUALANORType
 * paired to Artikel, a Bestellmenge, a status and the BestellungLieferposition records that point
 * back through Bestellposition_ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class BestellungBestellposition : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public string Bestellnummer { get; set; }
		public virtual Bestellung Bestellung { get; set; }
		public int Position { get; set; }
		public string QUALANORType { get; set; }
		public virtual Artikel Artikel { get; set; }
		public int Bestellmenge { get; set; }
		/// <summary>
		/// Stored in the Status column; it converts to and from Status by enum name.
		/// </summary>
		public string StatusString { get { return Status.ToString(); } set { Status = (BestellungBestellpositionStatus)Enum.Parse(typeof(BestellungBestellpositionStatus), value, true); } }
		/// <summary>
		/// The typed value behind StatusString; setting either one changes what the other returns.
		/// </summary>
		public BestellungBestellpositionStatus Status { get; set; }
		public virtual System.Collections.Generic.ICollection<BestellungLieferposition> Lieferpositionen { get; set; }
	}
}
