/*
 * Pairs a PLZ and Ort with a Land by the string Land_ID; Land is not virtual, so a lazy-loading
 * proxy cannot fill it on access.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Postleitzahl : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public string Land_ID { get; set; }
		public Land Land { get; set; }
		public string PLZ { get; set; }
		public string Ort { get; set; }
	}
}
