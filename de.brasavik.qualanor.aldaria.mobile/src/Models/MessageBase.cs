namespace de.brasavik.qualanor.aldaria.mobile.Models;

/// <summary>
/// Columns every message shares; SigningKeyHelper leaves them out of the signed text.
/// </summary>
public abstract class MessageBase : ServiceTableData
{
	public string SigningKey { get; set; }
}
