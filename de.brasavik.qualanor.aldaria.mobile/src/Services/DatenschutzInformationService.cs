using de.brasavik.qualanor.aldaria.mobile.DataObjects;

namespace de.brasavik.qualanor.aldaria.mobile.Services;

/// <summary>
/// The service has no route for the privacy information, so its links, one per culture, ship with the app.
/// </summary>
public class DatenschutzInformationService : IDatenschutzInformationService
{
    public Task<DatenschutzInformation?> GetDatanschutzInformation() => Task.FromResult(new DatenschutzInformation
    {
        Links =
        [
            new() { Culture = "de", Link = "https://www.qualanor.de/datenschutz" },
            new() { Culture = "en", Link = "https://www.qualanor.de/en/privacy" }
        ]
    });
}
