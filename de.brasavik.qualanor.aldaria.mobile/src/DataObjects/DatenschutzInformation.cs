/*
 * Holds culture-tagged links; the list starts empty rather than null.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class DatenschutzInformation
	{
		public List<CultureLinks> Links { get; set; } = [];


		public class CultureLinks
		{
			public string Culture { get; set; }
			public string Link { get; set; }
		}
	}
}
