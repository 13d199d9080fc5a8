/*
 * Message record for removing one spool entry from a project, identified by spool number and
 * movement number.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Models;

public class ProjektSpuleDeleteMessage : ServiceTableData, AppDbContext.IMessage
{
	public ProjektSpuleDeleteMessage()
	{
	}

	/// <summary>
	/// Copies one Guid into Message_ID and, as text, into Id.
	/// </summary>
	public ProjektSpuleDeleteMessage(Guid id) : base()
	{
		this.Message_ID = id;
		this.Id = id.ToString();
	}

	public Guid Message_ID { get; set; }


	/// <summary>
	/// Both numbers are required and must be set in initializers, while Projekt_ID may stay null.
	/// </summary>
	public required string Spulennummer { get; set; }
	public required string Bewegungsnummer { get; set; }
	public Guid? Projekt_ID { get; set; }
	public string SigningKey { get; set; }
}
