// Stand-in for the App Service token authentication of the Azure Mobile Apps server SDK (not
// served here): turns a valid X-ZUMO-AUTH token into the request's user.
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Azure.Mobile.Server.Login;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.Azure.Mobile.Server.Authentication
{
  /// <summary>
  /// Checks the X-ZUMO-AUTH token against key, audience and issuer. A valid token becomes the
  /// user of the request and of HttpContext.Current ("sub" reads as ClaimTypes.NameIdentifier);
  /// without a valid token the request goes on without a user.
  /// </summary>
  public class AppServiceAuthenticationHandler : DelegatingHandler
  {
    private readonly TokenValidationParameters _parameters;

    public AppServiceAuthenticationHandler(string signingKey, string validAudience, string validIssuer)
    {
      _parameters = new TokenValidationParameters
      {
        IssuerSigningKey = AppServiceLoginHandler.GetSigningKey(signingKey),
        ValidAudience = validAudience,
        ValidIssuer = validIssuer,
      };
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
      if (request.Headers.TryGetValues("X-ZUMO-AUTH", out var values))
      {
        try
        {
          ClaimsPrincipal principal = new JwtSecurityTokenHandler().ValidateToken(values.First(), _parameters, out _);
          request.GetRequestContext().Principal = principal;
          Thread.CurrentPrincipal = principal;
          if (HttpContext.Current != null)
          {
            HttpContext.Current.User = principal;
          }
        }
        catch (Exception e) when (e is SecurityTokenException || e is ArgumentException)
        {
        }
      }
      return base.SendAsync(request, cancellationToken);
    }
  }
}
