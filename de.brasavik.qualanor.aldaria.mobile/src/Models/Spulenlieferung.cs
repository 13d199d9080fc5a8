/*
 * Describes one spool delivery: spool and movement numbers, customer, delivery note, order mark,
 * date, status, material and lengths, with optional project and user links.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Models;

public class Spulenlieferung : ServiceTableData
{
	public Spulenlieferung()
	{
	}

	public string Spulennummer { get; set; }
	public string Bewegungsnummer { get; set; }
	public string Kundennummer { get; set; }
	public string Lieferscheinnummer { get; set; }
	public string BstZeichen { get; set; }
	public DateTime? Lieferdatum { get; set; }
	public string Status { get; set; }
	public string Material { get; set; }
	public decimal? Lieferlaenge { get; set; }
	public string LaengeEinheit { get; set; }
	public decimal? Restlaenge { get; set; }
	public string MaterialIndBez { get; set; }
	/// <summary>
	/// Because this is nullable, a delivery can carry no release state at all, which is distinct
	/// from false.
	/// </summary>
	public bool? IsFreigemeldet { get; set; }
	public Guid? Projekt_ID { get; set; }
	public string Projektbezeichnung { get; set; }
	public Guid? User_SID { get; set; }
}
