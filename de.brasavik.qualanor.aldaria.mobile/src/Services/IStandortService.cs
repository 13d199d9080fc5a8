using de.brasavik.qualanor.aldaria.mobile.DataObjects;

namespace de.brasavik.qualanor.aldaria.mobile.Services;

/// <summary>
/// Location permission, lookup and drum position reporting for the field crew.
/// </summary>
public interface IStandortService
{
    /// <summary>
    /// Checks the Location permissions and changes state accordently.
    /// </summary>
    Task<PermissionStatus> CheckAndRequestLocationPermission();

    /// <summary>
    /// Sends a request to create a new Spulen-Standort
    /// </summary>
    /// <param name="spulennummer">Spulennummer for which the standort should be updated</param>
    /// <returns>The awaitable task</returns>
    Task SendSpulenStandort(string spulennummer);

    /// <summary>
    /// Updates the last known location of the user
    /// </summary>
    Task<bool> UpdateLocation();

    /// <summary>
    /// Returns the last known location as text, so UpdateLocation should run first.
    /// </summary>
    string GetStandortAsString();

    /// <summary>
    /// A null timeout leaves the wait to the implementation; force asks for a fresh position
    /// instead of a known one.
    /// </summary>
    Task<Standort?> GetCurrentStandortAsync(TimeSpan? timeout = null, bool force = false);
}
