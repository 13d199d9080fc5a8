/*
 * Flat row type with a SpulenlieferungStandort_ID, Spulennummer and Bewegungsnummer strings, and
 * Breitengrad and Laengengrad as decimals; it has no navigation properties.
 */
using System;

namespace de.brasavik.qualanor.renvizo.data.Views
{
	public class AktuellerSpulenlieferungStandort
	{
		public Guid SpulenlieferungStandort_ID { get; set; }
		public string Spulennummer { get; set; }
		public string Bewegungsnummer { get; set; }
		public decimal Breitengrad { get; set; }
		public decimal Laengengrad { get; set; }
	}
}
