/*
 * Records where a spool was at a given moment, with address parts, decimal longitude and latitude,
 * the reporting user and a signing key. The current type derives from ServiceTableData and
 * implements AppDbContext.IMessage, while OldSpuleStandortMessage keeps the same fields on
 * OldTableData.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Models;

public class SpuleStandortMessage : ServiceTableData, AppDbContext.IMessage
{
	public SpuleStandortMessage()
	{
	}

	/// <summary>
	/// Message_ID and the string Id are both taken from the same Guid.
	/// </summary>
	public SpuleStandortMessage(Guid id) : base()
	{
		this.Message_ID = id;
		this.Id = id.ToString();
	}

	public Guid Message_ID { get; set; }

	public required string Spulennummer { get; set; }
	public DateTimeOffset Datum { get; set; }
	public string Strasse { get; set; }
	public string Hausnummer { get; set; }
	public string PLZ { get; set; }
	public string Ort { get; set; }
	public string Land { get; set; }
	public decimal Laengengrad { get; set; }
	public decimal Breitengrad { get; set; }
	public Guid User_SID { get; set; }

	// Security
	public string SigningKey { get; set; }
}

/// <summary>
/// Mirrors each field of SpuleStandortMessage but has no required members and no constructor that
/// sets ids.
/// </summary>
public class OldSpuleStandortMessage : OldTableData
{
	public Guid Message_ID { get; set; }
	public string Spulennummer { get; set; }
	public DateTimeOffset Datum { get; set; }
	public string Strasse { get; set; }
	public string Hausnummer { get; set; }
	public string PLZ { get; set; }
	public string Ort { get; set; }
	public string Land { get; set; }
	public decimal Laengengrad { get; set; }
	public decimal Breitengrad { get; set; }
	public Guid User_SID { get; set; }
	public string SigningKey { get; set; }
}
