// Stand-in for the HttpRequestMessage extensions of the Azure Mobile Apps server SDK (not served
// here): the error responses the service's controllers throw.
using System.Net;

namespace System.Net.Http
{
  public static class MobileAppRequestExtensions
  {
    public static HttpResponseMessage CreateNotFoundResponse(this HttpRequestMessage request)
    {
      return request.CreateResponse(HttpStatusCode.NotFound);
    }

    public static HttpResponseMessage CreateUnauthorizedResponse(this HttpRequestMessage request)
    {
      return request.CreateResponse(HttpStatusCode.Unauthorized);
    }
  }
}
