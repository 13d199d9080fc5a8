/*
 * Holds a SpulenNrVon and SpulenNrBis string pair for an Artikel by QUALANORType; it declares no
 * ID property.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class Seriennummer : VersionedEntityBase
	{
		public string QUALANORType { get; set; }
		public virtual Artikel Artikel { get; set; }
		public string SpulenNrVon { get; set; }
		public string SpulenNrBis { get; set; }
	}
}
