using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    /// <summary>
    /// Project data read from the service when a project is opened; it is registered in no context, so it is not synced.
    /// </summary>
    public class Projekt : ServiceTableData

    {
        public System.Guid? Item_ID { get; set; }

        public string? Projektnummer { get; set; }
        public string? Bezeichnung { get; set; }
        public string? Firma { get; set; }
        public string? ProjektleiterVorname { get; set; }
        public string? ProjektleiterNachname { get; set; }
        public System.Guid? User_SID { get; set; }
    }
}
