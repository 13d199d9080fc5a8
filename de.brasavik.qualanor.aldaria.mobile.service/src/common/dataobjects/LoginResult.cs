/*
 * The login answer: the authentication token and the user's id.
 */
namespace de.brasavik.common.mobile.service.dataobjects
{
    public class LoginResult
    {
        public string AuthenticationToken { get; set; }

        public LoginResultUser User { get; set; }
    }

    public class LoginResultUser
    {
        public string UserId { get; set; }
    }
}
