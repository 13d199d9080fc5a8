/*
 * Entity with two Kunde links, Auftraggeber and Empfaenger, each paired with a Kundennummer
 * string, plus Sachbearbeiter and Lieferanschrift fields, and its BestellungBestellposition lines.
 * Bestellstatus and Bestellart are enums, each with a string mirror.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	/// <summary>
	/// Order header keyed by Bestellnummer. The String properties hold the enum columns by name,
	/// and their setters throw on an unknown name.
	/// </summary>
	public class Bestellung : VersionedEntityBase
	{
		public string Bestellnummer { get; set; }
		/// <summary>
		/// Round trip: reading BestellstatusString gives the member name, and writing that name
		/// back in any casing restores the same value; Enum.Parse also accepts a numeric string
		/// such as "0".
		/// </summary>
		public string BestellstatusString { get { return Bestellstatus.ToString(); } set { Bestellstatus = (BestellungBestellstatus)Enum.Parse(typeof(BestellungBestellstatus), value, true); } }
		public BestellungBestellstatus Bestellstatus { get; set; }
		public DateTime Bestelldatum { get; set; }
		public string BestellartString { get { return Bestellart.ToString(); } set { Bestellart = (BestellungBestellart)Enum.Parse(typeof(BestellungBestellart), value, true); } }
		public BestellungBestellart Bestellart { get; set; }
		public string AuftraggeberKundennummer { get; set; }
		public virtual Kunde Auftraggeber { get; set; }
		public string EmpfaengerKundennummer { get; set; }
		public virtual Kunde Empfaenger { get; set; }
		public string SachbearbeiterName { get; set; }
		public string SachbearbeiterTelefon { get; set; }
		public string SachbearbeiterEmail { get; set; }
		public string LieferanschriftName { get; set; }
		public string LieferanschriftNameZusatz { get; set; }
		/// <summary>
		/// Non-nullable, so every Bestellung carries an Adresse id; LieferanschriftAdresse is the
		/// matching navigation property.
		/// </summary>
		public Guid LieferanschriftAdresse_ID { get; set; }
		public virtual Adresse LieferanschriftAdresse { get; set; }
		public virtual System.Collections.Generic.ICollection<BestellungBestellposition> Bestellpositionen { get; set; }
	}
}
