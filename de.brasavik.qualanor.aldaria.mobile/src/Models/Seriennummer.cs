namespace de.brasavik.qualanor.aldaria.mobile.Models;

/// <summary>
/// Implements AppDbContext.IReadTable, so AppDbContext.SynchronizeAsync pulls it like Artikel and LandKonfiguration.
/// </summary>
public class Seriennummer : ServiceTableData, AppDbContext.IReadTable
{
	public Seriennummer()
	{
	}

	public string QUALANORType { get; set; }
	public string SpulenNrVon { get; set; }
	public string SpulenNrBis { get; set; }
	/// <summary>
	/// Nullable, so a row may have no Pruefziffer.
	/// </summary>
	public int? Pruefziffer { get; set; }
}
