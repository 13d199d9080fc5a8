/*
 * Article configuration rows that AppDbContext.SynchronizeAsync pulls from the service into its
 * local SQLite store; they are never pushed back.
 */
using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    /// <summary>
    /// Without IReadTable, the reflection scan in SynchronizeAsync would skip this class and its
    /// table would stop refreshing.
    /// </summary>
    public class ArtikelKonfiguration : ServiceTableData
        , AppDbContext.IReadTable
    {
        public string? QUALANORType { get; set; }
        public string? Bezeichnung { get; set; }

    }
}
