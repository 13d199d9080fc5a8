// Stand-in for the GoogleApi package (Google's geocoding web service, not reachable here): the
// Location type and a geocode call that finds nothing, so coordinates come only from the message.
using System.Collections.Generic;
using System.Linq;
using GoogleApi.Entities.Common;

namespace GoogleApi
{
  public static class GoogleMaps
  {
    /// <summary>
    /// The places found for an address, best first; without the web service there are none.
    /// </summary>
    public static IEnumerable<Location> Geocode(string address)
    {
      return Enumerable.Empty<Location>();
    }
  }
}

namespace GoogleApi.Entities.Common
{
  public class Location
  {
    public double Latitude { get; set; }

    public double Longitude { get; set; }
  }
}
