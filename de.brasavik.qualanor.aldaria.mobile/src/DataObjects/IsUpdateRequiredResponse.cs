namespace de.brasavik.qualanor.aldaria.mobile.DataObjects;

/// <summary>
/// Answer of the version check: whether this app is older than the service's minimum, with the service's texts.
/// </summary>
public class IsUpdateRequiredResponse
{
	public bool IsUpdateRequired { get; set; }
	public VersionInformation VersionInformation { get; set; }
}
