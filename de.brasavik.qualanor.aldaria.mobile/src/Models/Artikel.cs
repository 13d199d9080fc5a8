/*
 * Artikel is read from the service. Because it implements AppDbContext.IReadTable,
 * AppDbContext.SynchronizeAsync pulls it, and it is not in the push list.
 */
using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public class Artikel : ServiceTableData
        , AppDbContext.IReadTable
    {

        public string? QUALANORType { get; set; }
        public string? Typ { get; set; }
        public decimal? Durchmesser { get; set; }
    }
}
