/*
 * Flat row type with user fields, a nullable DateCreated, a Status string, IsGuest and IsAdmin
 * flags, nullable VonMirVerwaltet and a Benutzer_ID beside User_SID; it has no navigation
 * properties.
 */
using System;

namespace de.brasavik.qualanor.renvizo.data.Views
{
	public class Benutzerverwaltung
	{
		public Guid User_SID { get; set; }
		public string Firma { get; set; }
		public string Nachname { get; set; }
		public string Vorname { get; set; }
		public string Email { get; set; }
		public DateTimeOffset? DateCreated { get; set; }
		public string Status { get; set; }
		public bool IsGuest { get; set; }
		public bool IsAdmin { get; set; }

		public Guid? VonMirVerwaltet { get; set; }

		public Guid Benutzer_ID { get; set; }



	}
}
