/*
 * Flat row type combining user fields with one Anwendungsrecht_ID and the HasRight, IsAdmin and
 * HatRechtVergeben flags; VonMirVerwaltet is nullable, and Benutzer_ID is a second Guid beside
 * User_SID.
 */
using System;

namespace de.brasavik.qualanor.renvizo.data.Views
{
	public class Anwendungsrechtverwaltung
	{
		public Guid User_SID { get; set; }
		public string Firma { get; set; }
		public string Nachname { get; set; }
		public string Vorname { get; set; }
		public bool IsGuest { get; set; }

		public Guid Anwendungsrecht_ID { get; set; }

		public bool HasRight { get; set; }

		public bool IsAdmin { get; set; }

		public Guid? VonMirVerwaltet { get; set; }

		public bool HatRechtVergeben { get; set; }

		public Guid Benutzer_ID { get; set; }



	}
}
