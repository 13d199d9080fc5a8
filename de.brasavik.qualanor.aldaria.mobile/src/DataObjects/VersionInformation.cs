/*
 * Pairs a version string with its per-culture texts, and Texts starts out null.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects;

public class VersionInformation
{
	public string Version { get; set; }
	public List<VersionText> Texts { get; set; }
}
