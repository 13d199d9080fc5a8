/*
 * An identity with its user id, token and provider name, and its claims, each a type and value
 * pair.
 */
using System.Collections.Generic;

namespace de.brasavik.common.mobile.service.dataobjects
{
    public class AppServiceIdentity
    {
        public string UserId { get; set; }

        public string IdToken { get; set; }

        public string ProviderName { get; set; }

        public List<UserClaim> UserClaims { get; set; }
    }

    public class UserClaim
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }
}
