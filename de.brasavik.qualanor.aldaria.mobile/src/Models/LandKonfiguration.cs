using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    /// <summary>
    /// Country list, pulled as a read table in AppDbContext.
    /// </summary>
    public class LandKonfiguration : ServiceTableData
        , AppDbContext.IReadTable
    {
        public string? Item_ID { get; set; }

        public string? Bezeichnung { get; set; }
    }
}
