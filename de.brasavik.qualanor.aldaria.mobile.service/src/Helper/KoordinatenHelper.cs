using System;
using System.Linq;

namespace de.brasavik.qualanor.aldaria.mobile.service.Helper
{
    public static class KoordinatenHelper
    {
        /// <summary>
        /// Great-circle distance (haversine, mean earth radius 6371 km), rounded to whole metres.
        /// </summary>
        public static int GetDistanzInGanzenMetern(decimal lat1, decimal lon1, decimal lat2, decimal lon2)
        {
            double rad = Math.PI / 180;
            double dLat = (double)(lat2 - lat1) * rad;
            double dLon = (double)(lon2 - lon1) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos((double)lat1 * rad) * Math.Cos((double)lat2 * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return (int)Math.Round(2 * 6371000 * Math.Asin(Math.Min(1, Math.Sqrt(a))));
        }

        /// <summary>
        /// The first geocoding result for the address, or null when there is none.
        /// </summary>
        public static GoogleApi.Entities.Common.Location GetFirstKoordinaten(string address)
        {
            return GoogleApi.GoogleMaps.Geocode(address).FirstOrDefault();
        }
    }
}
