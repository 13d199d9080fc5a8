/*
 * Holds one culture's title and body text for a version entry.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects;

public class VersionText
{
	public string Culture { get; set; }
	public string Title { get; set; }
	public string Text { get; set; }
}
