using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    /// <summary>
    /// Not part of any context shown here, so it is neither stored nor synced.
    /// </summary>
    public class Postleitzahl : ServiceTableData
    {
        public string? Item_ID { get; set; }
        public string? Land_ID { get; set; }
        public string? PLZ { get; set; }
        public string? Ort { get; set; }
    }
}
