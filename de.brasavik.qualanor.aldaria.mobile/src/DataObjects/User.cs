/*
 * Holds a user's Guid, email, password and key as plain settable properties.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class User
	{
		public Guid Id { get; set; }
		public string EMail { get; set; }
		public string Passwort { get; set; }
		public string Key { get; set; }
	}
}
