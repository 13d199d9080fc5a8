/*
 * Models a signed-in user and their claims. MobileAppUser is built directly or from an
 * AppServiceIdentity, whose claims are copied into new UserClaim objects so later edits to the
 * identity's list don't reach the user. FriendlyName is read from the "friendly_name" claim.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace de.brasavik.qualanor.aldaria.mobile.Services;

public static class UserClaimsExtension
{
    public static string? GetValueOrNull(this List<UserClaim> userClaims, string key)
    {
        // Returns null both when no claim type matches exactly and when the match has a null
        // Value; with duplicate types, the first in list order wins.
        return userClaims.FirstOrDefault(c => c.Type == key)?.Value;
    }
}

public class AppServiceIdentity
{
    public required string IdToken { get; set; }
    public string? ProviderName { get; set; }

    public required Guid UserId { get; set; }
    public string? FriendlyName { get; set; }

    public List<UserClaim>? UserClaims { get; set; }
}

public class UserClaim
{
    public required string Type { get; set; }
    public string? Value { get; set; }
}


public class MobileAppUser
{
    /// <summary>The user id</summary>
    public Guid UserId { get; private set; }

    /// <summary>The authentication token</summary>
    public string AuthenticationToken { get; private set; }

    /// <summary>The set of user claims</summary>
    public List<UserClaim> UserClaims { get; private set; }

    public string? FriendlyName => UserClaims.GetValueOrNull("friendly_name");

    public MobileAppUser(Guid userId, string? authenticationToken = null, List<UserClaim>? userClaims = null)
    {
        UserId = userId;
        // Omitting the token throws ArgumentNullException despite the null default.
        ArgumentNullException.ThrowIfNull(authenticationToken, nameof(authenticationToken));
        AuthenticationToken = authenticationToken;
        // A null list becomes empty, so FriendlyName can search it without a null check.
        UserClaims = userClaims ?? new List<UserClaim>();
    }

    /// <summary>
    /// A null UserClaims on the identity passes null through, which the other constructor turns
    /// into an empty list.
    /// </summary>
    public MobileAppUser(AppServiceIdentity identity)
        : this(identity.UserId, identity.IdToken, identity.UserClaims?.Select(c => new UserClaim { Type = c.Type, Value = c.Value }).ToList())
    {
    }

}
