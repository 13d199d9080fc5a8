/*
 * Plain record of a Kundennummer, the PlzEingabe text and a DateTimeOffset; it declares no ID
 * property and derives from no base class.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class FreimeldungRegistrierungPlzFehler
	{
		public string Kundennummer { get; set; }
		public string PlzEingabe { get; set; }
		public DateTimeOffset Datum { get; set; }
	}
}
