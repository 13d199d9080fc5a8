using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace de.brasavik.common.mobile.service.helper
{
    public static class UserHelper
    {
        /// <summary>
        /// The user's SID: the primarysid claim, else the NameIdentifier claim ("sub"); null when
        /// neither holds a Guid.
        /// </summary>
        public static Guid? GetUserID(IPrincipal user)
        {
            var identity = user?.Identity as ClaimsIdentity;
            if (identity == null)
            {
                return null;
            }
            Guid sid;
            if (Guid.TryParse(identity.FindFirst("http://schemas.microsoft.com/ws/2008/06/identity/claims/primarysid")?.Value, out sid)
                || Guid.TryParse(identity.FindFirst(ClaimTypes.NameIdentifier)?.Value, out sid))
            {
                return sid;
            }
            return null;
        }
    }
}
