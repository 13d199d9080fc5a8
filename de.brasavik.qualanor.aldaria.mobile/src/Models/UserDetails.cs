/*
 * Profile data for one user keyed by User_SID: email, friendly name, company and phone.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Models;

public class UserDetails : ServiceTableData
{
	public Guid User_SID { get; set; }
	public string EMail { get; set; }
	public string FriendlyName { get; set; }
	public string Firma { get; set; }
	public string Telefon { get; set; }
}
