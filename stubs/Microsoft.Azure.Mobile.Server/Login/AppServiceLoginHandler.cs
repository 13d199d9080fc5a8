// Stand-in for AppServiceLoginHandler of the Azure Mobile Apps server SDK (not served here): signs
// the service's own login tokens (JWT, HMAC-SHA256).
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.Azure.Mobile.Server.Login
{
  public static class AppServiceLoginHandler
  {
    /// <summary>
    /// A token with the claims as given, signed with the key (UTF-8, at least 16 characters).
    /// </summary>
    public static JwtSecurityToken CreateToken(IEnumerable<Claim> claims, string signingKey, string audience, string issuer, TimeSpan? lifetime)
    {
      DateTime now = DateTime.UtcNow;
      var token = new JwtSecurityToken(issuer, audience, claims, now, now + lifetime,
        new SigningCredentials(GetSigningKey(signingKey), SecurityAlgorithms.HmacSha256));
      // Read back from its text, so that RawData holds the signed token.
      return new JwtSecurityToken(new JwtSecurityTokenHandler().WriteToken(token));
    }

    internal static SecurityKey GetSigningKey(string signingKey)
    {
      return new SymmetricSecurityKey(Encoding.UTF8.GetBytes(signingKey));
    }
  }
}
