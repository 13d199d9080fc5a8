using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    /// <summary>
    /// Customer settings per user, pulled only through UserSpecificAppDbContext.
    /// </summary>
    public class KundeKonfiguration : ServiceTableData
    {
        public string? Kundennummer { get; set; }
        public string? Firma { get; set; }
        public string? Bezeichnung { get; set; }
        public System.Guid? User_SID { get; set; }
    }
}
