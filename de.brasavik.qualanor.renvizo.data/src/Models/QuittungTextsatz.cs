/*
 * Text set for a QuittungParameter, keyed by integer QuittungTextsatz_ID and joined by
 * Quittung_ID, with SpracheLKZ paired to a Land and text fields from BetreffZeile1 to
 * Referenzfeld1_Titel.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class QuittungTextsatz : VersionedEntityBase
	{
		public int QuittungTextsatz_ID { get; set; }
		public int Quittung_ID { get; set; }
		public virtual QuittungParameter QuittungParameter { get; set; }
		public string SpracheLKZ { get; set; }
		public virtual Land Land { get; set; }
		public string BetreffZeile1 { get; set; }
		public string AnredeZeile1 { get; set; }
		public string EinleitungText1 { get; set; }
		public string BemerkungText1 { get; set; }
		public string Referenzfeld1_Titel { get; set; }
	}
}
