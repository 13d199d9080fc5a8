/*
 * Holds a login response, mapping the JSON keys authenticationToken and user_id onto two string
 * properties.
 */
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.DataObjects
{
	public class LoginResult
	{
		[JsonProperty(PropertyName = "authenticationToken")]
		public string AuthenticationToken { get; set; }
		[JsonProperty(PropertyName = "user_id")]
		public string UserId { get; set; }
	}
}
