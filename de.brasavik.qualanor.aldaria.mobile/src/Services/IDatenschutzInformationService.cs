/*
 * Declares one async fetch of a DatenschutzInformation object, which may be null.
 */
using de.brasavik.qualanor.aldaria.mobile.DataObjects;

namespace de.brasavik.qualanor.aldaria.mobile.Services;

public interface IDatenschutzInformationService
{
    Task<DatenschutzInformation?> GetDatanschutzInformation();
}
