/*
 * Minimal entity: a Guid ID and a Bezeichnung text on top of VersionedEntityBase.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Ladehilfe : VersionedEntityBase
	{
		public Guid ID { get; set; }
		public string Bezeichnung { get; set; }
	}
}
