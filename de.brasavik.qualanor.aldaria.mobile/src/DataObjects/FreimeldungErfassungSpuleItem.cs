/*
 * Pairs a Bezeichnung text with an integer Menge that defaults to zero.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class FreimeldungErfassungSpuleItem
	{
		public string Bezeichnung { get; set; }
		public int Menge { get; set; }
	}
}
