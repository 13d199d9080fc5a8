/*
 * Same row layout as Anwendungsrechtverwaltung, but carrying a Kundennummer string instead of an
 * Anwendungsrecht_ID; it has no navigation properties either.
 */
using System;

namespace de.brasavik.qualanor.renvizo.data.Views
{
	public class Kundenrechtverwaltung
	{
		public string Kundennummer { get; set; }
		public Guid User_SID { get; set; }
		public string Firma { get; set; }
		public string Nachname { get; set; }
		public string Vorname { get; set; }
		public bool IsGuest { get; set; }

		public bool HasRight { get; set; }

		public bool IsAdmin { get; set; }

		public Guid? VonMirVerwaltet { get; set; }

		public bool HatRechtVergeben { get; set; }

		public Guid Benutzer_ID { get; set; }



	}
}
