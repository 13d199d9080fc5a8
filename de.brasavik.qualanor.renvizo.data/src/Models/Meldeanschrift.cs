/*
 * Entity with a nested two-value StatusEnum and its string mirror, optional User, required
 * Adresse, name lines and two separate Kunde collections, Versender and Leistungsempfaenger.
 */
using de.brasavik.qualanor.renvizo.data.Models.Auth;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Meldeanschrift : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public DateTime Erstelldatum { get; set; }
		public enum StatusEnum { Aktiv, Inaktiv }
		/// <summary>
		/// Example: setting "inaktiv" stores StatusEnum.Inaktiv and the getter then returns
		/// "Inaktiv"; "1" also parses to Inaktiv by numeric value, and any other name throws.
		/// </summary>
		public string StatusString { get { return Status.ToString(); } set { Status = (Meldeanschrift.StatusEnum)Enum.Parse(typeof(StatusEnum), value, true); } }
		public Meldeanschrift.StatusEnum Status { get; set; }
		public string Bezeichnung { get; set; }
		public Guid? User_SID { get; set; }
		public virtual User User { get; set; }
		public string AdresseName { get; set; }
		public string AdresseNameZusatz { get; set; }
		public Guid Adresse_ID { get; set; }
		public virtual Adresse Adresse { get; set; }
		public virtual ICollection<Kunde> Versender { get; set; }
		public virtual ICollection<Kunde> Leistungsempfaenger { get; set; }
	}
}
