/*
 * Groups a client's customer number and company name with one contact person's name, email and
 * phone, all as plain strings.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class FreimeldungAuftraggeberAnsprechpartner
	{
		public string AuftraggeberKundennummer { get; set; }
		public string AuftraggeberFirma { get; set; }
		public string AnsprechpartnerName { get; set; }
		public string AnsprechpartnerEmail { get; set; }
		public string AnsprechpartnerTelefon { get; set; }
	}
}
