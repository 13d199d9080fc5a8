/*
 * Pairs a string ID with a Bezeichnung text and serves as the type of
 * FreimeldungAbholadresse.Land.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class FreimeldungAbholadresseLand
	{
		public string ID { get; set; }
		public string Bezeichnung { get; set; }
	}
}
