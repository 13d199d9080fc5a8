using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Services;

/// <summary>
/// The service's minimum app version and its update texts (GET api/version).
/// </summary>
public class VersionInformationService : IVersionInformationService
{
    private readonly IHttpClientFactory httpClientFactory;

    public VersionInformationService(IHttpClientFactory httpClientFactory)
    {
        this.httpClientFactory = httpClientFactory;
    }

    public async Task<VersionInformation?> GetVersionInformation()
    {
        using var response = await httpClientFactory.CreateClient("WithAuth").GetAsync("api/version");
        return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<VersionInformation>(await response.Content.ReadAsStringAsync()) : null;
    }

    /// <summary>
    /// An update is required when this app is older than the service's minimum version.
    /// </summary>
    public async Task<IsUpdateRequiredResponse?> IsUpdateRequired()
    {
        var versionInformation = await GetVersionInformation();
        if (versionInformation == null || !Version.TryParse(versionInformation.Version, out var minimumVersion))
            return null;
        return new IsUpdateRequiredResponse { IsUpdateRequired = AppInfo.Version < minimumVersion, VersionInformation = versionInformation };
    }
}
