/*
 * Carries free-text remarks and an optional latest pickup date that may stay null.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class FreimeldungOptionaleAngaben
	{
		public string Bemerkungen { get; set; }
		public DateTime? SpaetesterAbholtermin { get; set; }
	}
}
