/*
 * Declares two async queries, one for version information and one for whether an update is
 * required, each possibly returning null.
 */
using de.brasavik.qualanor.aldaria.mobile.DataObjects;

namespace de.brasavik.qualanor.aldaria.mobile.Services;

public interface IVersionInformationService
{
    Task<VersionInformation?> GetVersionInformation();
    Task<IsUpdateRequiredResponse?> IsUpdateRequired();
}
