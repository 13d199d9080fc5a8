/*
 * Holds a DateTimeOffset GesperrtBis per Kundennummer string, with no base class and no logic.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class FreimeldungRegistrierungSperre
	{
		public string Kundennummer { get; set; }
		public DateTimeOffset GesperrtBis { get; set; }
	}
}
