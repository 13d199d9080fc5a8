/*
 * Carries one pickup address: company lines, street, postal code, town and country, two time
 * windows, a contact person, loading-help details and a remark.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class FreimeldungAbholadresse
	{
		public string Firma1 { get; set; }
		public string Firma2 { get; set; }
		public string Strasse { get; set; }
		public string Hausnr { get; set; }
		public string PLZ { get; set; }
		public string Ort { get; set; }
		public FreimeldungAbholadresseLand Land { get; set; }
		/// <summary>
		/// Each of the four window ends is nullable and can be absent on its own, and nothing here
		/// checks that Von comes before Bis.
		/// </summary>
		public TimeSpan? AbholzeitMontagBisDonnerstagVon { get; set; }
		public TimeSpan? AbholzeitMontagBisDonnerstagBis { get; set; }
		public TimeSpan? AbholzeitFreitagVon { get; set; }
		public TimeSpan? AbholzeitFreitagBis { get; set; }
		public string AnsprechpartnerName { get; set; }
		public string AnsprechpartnerEmail { get; set; }
		public string AnsprechpartnerTelefon { get; set; }
		public bool? LadehilfeVorhanden { get; set; }
		public string Ladehilfe { get; set; }
		public string Bemerkung { get; set; }
		/// <summary>
		/// AbholadresseId may be null for an address with no stored id, and AbholadresseSpeichern
		/// is a separate plain flag.
		/// </summary>
		public Guid? AbholadresseId { get; set; }
		public bool AbholadresseSpeichern { get; set; }
	}
}
