/*
 * Message record naming spools to add to one project, together with a signing key.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Models;

public class ProjektSpuleAddMessage : ServiceTableData, AppDbContext.IMessage
{
	public ProjektSpuleAddMessage()
	{
	}

	/// <summary>
	/// Writes one Guid into both Message_ID and, as text, into Id, so the two start out matching.
	/// </summary>
	public ProjektSpuleAddMessage(Guid id) : base()
	{
		this.Message_ID = id;
		this.Id = id.ToString();
	}

	public Guid Message_ID { get; set; }
	/// <summary>
	/// This is required, so every object initializer must set it.
	/// </summary>
	public required string Spulennummern { get; set; }
	public Guid Projekt_ID { get; set; }
	public string SigningKey { get; set; }
}
