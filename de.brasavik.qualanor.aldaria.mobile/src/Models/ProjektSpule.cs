/*
 * Represents a spool linked to a project, with delivery and remaining lengths, a length unit,
 * material fields, a QUALANOR type and owner ids, stored as ServiceTableData.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Models;

public class ProjektSpule : ServiceTableData
{
	public ProjektSpule()
	{
	}

	public string Spulennummer { get; set; }
	public string Bewegungsnummer { get; set; }
	public decimal? Lieferlaenge { get; set; }
	public decimal? Restlaenge { get; set; }
	public string LaengeEinheit { get; set; }
	public string Material { get; set; }
	public string MaterialIndBez { get; set; }
	public Guid? Projekt_ID { get; set; }
	public string QUALANORType { get; set; }
	public Guid? User_SID { get; set; }

	/// <summary>
	/// Each Show flag is computed from the data on every read: the string flags need a non-empty
	/// value and the length flags need any value, so a Restlaenge of 0 still shows.
	/// </summary>
	public bool ShowMaterial => !string.IsNullOrEmpty(Material);
	public bool ShowMaterialIndBez => !string.IsNullOrEmpty(MaterialIndBez);
	public bool ShowLieferlaenge => Lieferlaenge.HasValue;
	public bool ShowRestlaenge => Restlaenge.HasValue;
}
