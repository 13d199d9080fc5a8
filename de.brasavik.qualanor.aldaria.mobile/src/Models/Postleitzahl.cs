using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    /// <summary>
    /// Read from postleitzahl.db, which PostleitzahlDbContext fetches whole from the service; it is not synced.
    /// </summary>
    public class Postleitzahl : ServiceTableData
    {
        public string? Item_ID { get; set; }
        public string? Land_ID { get; set; }
        public string? PLZ { get; set; }
        public string? Ort { get; set; }
    }
}
