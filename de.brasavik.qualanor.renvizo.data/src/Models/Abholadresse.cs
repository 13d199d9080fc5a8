/*
 * Entity holding a Bezeichnung, name lines, a required link to an Adresse through non-nullable
 * Adresse_ID, an optional User through nullable User_SID, two weekday time windows, contact fields
 * and collections of linked Kunde and Ladehilfe records.
 */
using de.brasavik.qualanor.renvizo.data.Models.Auth;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Abholadresse : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public DateTime Erstelldatum { get; set; }
		/// <summary>
		/// StatusString mirrors Status by enum name: the getter returns Status.ToString(), and the
		/// setter parses case-insensitively, so any casing of a member name is accepted, while null
		/// or an unknown name throws from Enum.Parse.
		/// </summary>
		public string StatusString { get { return Status.ToString(); } set { Status = (AbholAdresseStatus)Enum.Parse(typeof(AbholAdresseStatus), value, true); } }
		public AbholAdresseStatus Status { get; set; }
		public string Bezeichnung { get; set; }
		public string AdresseName { get; set; }
		public string AdresseNameZusatz { get; set; }
		public Guid Adresse_ID { get; set; }
		public virtual Adresse Adresse { get; set; }
		public string Bemerkung { get; set; }
		public DateTime AbholzeitMontagBisDonnerstagVon { get; set; }
		public DateTime AbholzeitMontagBisDonnerstagBis { get; set; }
		public DateTime AbholzeitFreitagVon { get; set; }
		public DateTime AbholzeitFreitagBis { get; set; }
		public string AnsprechpartnerName { get; set; }
		public string AnsprechpartnerTelefon { get; set; }
		public string AnsprechpartnerEmail { get; set; }
		public Guid? User_SID { get; set; }
		public virtual User User { get; set; }
		public virtual System.Collections.Generic.ICollection<Kunde> Kunden { get; set; }
		public virtual System.Collections.Generic.ICollection<Ladehilfe> Ladehilfen { get; set; }
	}
}
