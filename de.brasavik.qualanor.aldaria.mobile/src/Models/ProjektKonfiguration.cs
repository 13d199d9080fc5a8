using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    /// <summary>
    /// Read from the service for the project list; it is registered in no context, so it is neither synced nor stored.
    /// </summary>
    public class ProjektKonfiguration : ServiceTableData
    {
        public string? Item_ID { get; set; }

        public string? Bezeichnung { get; set; }
        public string? Firma { get; set; }
        public string? Kundennummer { get; set; }

        public int? SpulenCount { get; set; }
        public System.Guid? User_SID { get; set; }
    }
}
