/*
 * Holds non-nullable time windows for Monday to Thursday and for Friday, plus loading-aid flags,
 * so unset times stay TimeSpan.Zero.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class FreimeldungAbholzeiten
	{
		public TimeSpan MoDoVon { get; set; }
		public TimeSpan MoDoBis { get; set; }
		public TimeSpan FrVon { get; set; }
		public TimeSpan FrBis { get; set; }
		public bool Ladehilfen { get; set; }
		public bool Gabelstapler { get; set; }
		public bool Hubwagen { get; set; }
		public bool Kran { get; set; }
	}
}
