/*
 * Identifies one spool by number and QUALANOR type, with an integer quantity.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects;

public class FreimeldungSpule
{
	public string Spulennummer { get; set; }
	public string QUALANORType { get; set; }
	public int Menge { get; set; }
}
