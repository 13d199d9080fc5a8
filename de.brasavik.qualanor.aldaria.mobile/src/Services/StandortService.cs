/*
 * Gets the device position, reverse-geocodes it and caches position plus first placemark for two
 * minutes in currentStandort, the single piece of state shared by all members.
 * UpdateCurrentStandort is the only writer of that cache; GetCurrentLocation reuses it while
 * valid, and the public methods read it through these two. SendSpulenStandort asks for location
 * permission, counts refusals in GlobalData.StandortDenyCount, and on a grant builds a signed
 * SpuleStandortMessage for the given Spulennummer, saves it locally and pushes it to the server.
 */
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.Models;
using CommunityToolkit.Datasync.Client.Offline;
using qualanor.aldariaMaui.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using System.Globalization;

namespace de.brasavik.qualanor.aldaria.mobile.Services
{

    public class StandortService : IStandortService
    {
        private AppDbContext context;
        private GlobalData GlobalData;
        private ISecureStorageProvider secureStorageProvider;
        /// <summary>
        /// A fix requested at time t stays valid until t plus 2 minutes.
        /// </summary>
        private const int GueltigkeitszeitraumInMinuten = 2;
        /// <summary>
        /// Null before the first successful fix and after any failed refresh, since
        /// UpdateCurrentStandort clears it before fetching.
        /// </summary>
        private CurrentStandort? currentStandort = null;

        public record CurrentStandort
        {
            public required Standort Standort { get; set; }
            public required DateTime GueltigAb { get; set; }
            public required DateTime GueltigBis { get; set; }
        }


        public StandortService(AppDbContext context, GlobalData GlobalData, ISecureStorageProvider secureStorageProvider)
        {
            this.context = context;
            this.GlobalData = GlobalData;
            this.secureStorageProvider = secureStorageProvider;
        }

        /// <summary>
        /// Returns at once when granted; on iOS a denial is returned without asking again,
        /// elsewhere the user is prompted and the prompt's result is returned.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestLocationPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
                return status;

            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                return status;
            }

            Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>();

            status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

            return status;
        }

        /// <summary>
        /// Returns null when nothing is cached, the cache has expired or there is no placemark;
        /// otherwise picks the most detailed form, e.g. street "Hauptstraße", number "5", postal
        /// code "12345", locality "Musterstadt" gives "Hauptstraße 5, 12345 Musterstadt", without a
        /// street "12345 Musterstadt", and without a postal code the country name with
        /// invariant-culture coordinates.
        /// </summary>
        public string GetStandortAsString()
        {
            if (currentStandort == null) return null;

            if (currentStandort.GueltigBis < DateTime.Now) return null;

            var placemark = currentStandort.Standort.Placemark;
            if (placemark == null) return null;
            if (!string.IsNullOrEmpty(placemark.Thoroughfare))
            {
                return placemark?.Thoroughfare + " " + placemark?.SubThoroughfare + ", "
                    + placemark?.PostalCode + " " + placemark?.Locality;
            }
            else if (!string.IsNullOrEmpty(placemark.PostalCode))
            {
                return placemark?.PostalCode + " " + placemark?.Locality;
            }
            else
            {
                return placemark?.CountryName + " (" + placemark?.Location.Latitude.ToString("G", CultureInfo.InvariantCulture)
                        + ", " + placemark?.Location.Longitude.ToString("G", CultureInfo.InvariantCulture) + ")";
            }
        }

        /// <summary>
        /// Stores nothing when permission is missing or no position with a placemark was found; in
        /// every case the permission outcome is persisted through GlobalData.SaveProperties.
        /// </summary>
        public async Task SendSpulenStandort(string spulennummer)
        {
            var status = await CheckAndRequestLocationPermission();
            if (status == PermissionStatus.Granted)
            {
                // A grant resets the refusal counter; each refusal below increments it by one.
                GlobalData.StandortDenyCount = 0;
                GlobalData.SaveProperties();

                await GetCurrentLocation();

                if (currentStandort == null)
                {
                    return;
                }
                var placemark = currentStandort.Standort.Placemark;
                var location = currentStandort.Standort.Location;

                // User_SID comes from the logged-in user's details, falling back to the UserId of
                // the token held in secure storage.
                var spuleStandort = new SpuleStandortMessage(Guid.NewGuid())
                {
                    Spulennummer = spulennummer,
                    Datum = DateTimeOffset.Now,
                    Strasse = placemark.Thoroughfare,
                    Hausnummer = placemark.SubThoroughfare,
                    PLZ = placemark.PostalCode,
                    Ort = placemark.Locality,
                    Land = placemark.CountryCode,
                    Laengengrad = Convert.ToDecimal(location.Longitude),
                    Breitengrad = Convert.ToDecimal(location.Latitude),
                    User_SID = GlobalData.CurrentUserDetails?.User_SID ?? (await secureStorageProvider.RetrieveTokenFromSecureStorageAsync()).UserId,
                };
                // The signature is computed over the message before SigningKey is set, then stored
                // Base64-encoded in that property.
                var signature = await SigningKeyHelper.GetSignatureAsync(spuleStandort);
                spuleStandort.SigningKey = Convert.ToBase64String(signature) ;
                await context.SpuleStandortMessage.AddAsync(spuleStandort);
                // The message is saved to the local store before PushAsync sends that table's
                // pending entries to the server.
                await context.SaveChangesAsync();

                await context.SpuleStandortMessage.PushAsync();
            }
            else
            {
                GlobalData.StandortDenyCount++;
                GlobalData.SaveProperties();
            }
        }

        private async Task<Standort?> GetCurrentLocation()
        {
            // Refreshes only when nothing is cached or the validity end has been reached;
            // otherwise the cached Standort is returned without using the sensors.
            if( currentStandort == null || currentStandort.GueltigBis <= DateTime.Now)
            {
                await UpdateCurrentStandort();
            }

            return currentStandort?.Standort;
        }

        private async Task UpdateCurrentStandort(TimeSpan? timeout = null)
        {
            // Cleared up front so that a missing fix or an empty geocoding result leaves the cache
            // null instead of holding an older position.
            currentStandort = null;
            // The validity window starts when the request begins, not when the fix arrives, so a
            // slow lookup shortens the usable two minutes.
            var gueltigabvonactuell = DateTime.Now;

            var request = new GeolocationRequest(GeolocationAccuracy.Best);
            if(timeout != null)
            {
                request.Timeout = timeout.Value;
            }
            var locallocation = await Geolocation.GetLocationAsync(request);


            Placemark placemark = null;
            IEnumerable<Placemark> placemarks = null;
            if (locallocation != null)
            {
                placemarks = await Geocoding.GetPlacemarksAsync(locallocation);
            }
            else
            {
                return;
            }

            // Only the first placemark is kept; an empty result ends the refresh with the cache
            // still null.
            if (placemarks.FirstOrDefault() != null)
            {
                placemark = placemarks.First();
            }
            else
            {
                return;
            }

            this.currentStandort = new CurrentStandort()
            {
                Standort = new Standort()
                {
                    Location = locallocation,
                    Placemark = placemark,
                },
                GueltigAb = gueltigabvonactuell,
                GueltigBis = gueltigabvonactuell.AddMinutes(GueltigkeitszeitraumInMinuten),
            };
        }


        /// <summary>
        /// Always fetches anew regardless of the cache and reports whether a position with a
        /// placemark was obtained.
        /// </summary>
        public async Task<bool> UpdateLocation()
        {
            await UpdateCurrentStandort();

            if (currentStandort == null)
            {
                return false;
            } 
            else
            {
                return true;
            }
        }

        /// <summary>
        /// With force the cache is refreshed even if still valid, using the optional timeout; if
        /// that refresh yields nothing, GetCurrentLocation finds the cache null and tries once more
        /// without a timeout.
        /// </summary>
        public async Task<Standort?> GetCurrentStandortAsync(TimeSpan? timeout = null, bool force = false)
        {
            if(force)
            {
                await UpdateCurrentStandort(timeout);
            }
            return await GetCurrentLocation();
        }
    }
}
