/*
 * Entity with the layout of Abholadresse minus AnsprechpartnerEmail and the Ladehilfe collection:
 * a status with string mirror, Bezeichnung, optional User, name lines, required Adresse, two
 * weekday time windows, contact fields, Bemerkung and linked Kunde records.
 */
using de.brasavik.qualanor.renvizo.data.Models.Auth;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Lieferanschrift : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public DateTime Erstelldatum { get; set; }
		/// <summary>
		/// The setter throws ArgumentException for a name that is not a LieferanschriftStatus
		/// member and ArgumentNullException for null, so values written through it must be member
		/// names, in any casing.
		/// </summary>
		public string StatusString { get { return Status.ToString(); } set { Status = (LieferanschriftStatus)Enum.Parse(typeof(LieferanschriftStatus), value, true); } }
		public LieferanschriftStatus Status { get; set; }
		public string Bezeichnung { get; set; }
		/// <summary>
		/// Nullable, so a Lieferanschrift may exist without a User.
		/// </summary>
		public Guid? User_SID { get; set; }
		public virtual User User { get; set; }
		public string AdresseName { get; set; }
		public string AdresseNameZusatz { get; set; }
		public Guid Adresse_ID { get; set; }
		public virtual Adresse Adresse { get; set; }
		public DateTime LieferzeitMontagBisDonnerstagVon { get; set; }
		public DateTime LieferzeitMontagBisDonnerstagBis { get; set; }
		public DateTime LieferzeitFreitagVon { get; set; }
		public DateTime LieferzeitFreitagBis { get; set; }
		public string AnsprechpartnerName { get; set; }
		public string AnsprechpartnerTelefon { get; set; }
		public string Bemerkung { get; set; }
		public virtual System.Collections.Generic.ICollection<Kunde> Kunden { get; set; }
	}
}
