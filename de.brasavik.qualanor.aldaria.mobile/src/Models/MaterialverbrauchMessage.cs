/*
 * Defines MaterialverbrauchMessage, which AppDbContext pushes as an IMessage, and
 * OldMaterialverbrauchMessage, which has the same fields on OldTableData for OldDbContext's
 * syncstore.db.
 */
using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public class MaterialverbrauchMessage : ServiceTableData
        , AppDbContext.IMessage
    {
        public MaterialverbrauchMessage()
            : base()
        {
        }

        /// <summary>
        /// Neither constructor has SetsRequiredMembers, so callers must still set Spulennummer and
        /// Bewegungsnummer, as in new MaterialverbrauchMessage(id) { Spulennummer = s,
        /// Bewegungsnummer = b }. As with the other messages, Id here is the hyphenated form of id.
        /// </summary>
        public MaterialverbrauchMessage(Guid id)
            : base()
        {
            this.Message_ID = id;
            this.Id = id.ToString();
        }

        public System.Guid User_SID { get; set; }
        public System.Guid Message_ID { get; set; }
        public required string Spulennummer { get; set; }
        public required string Bewegungsnummer { get; set; }
        public System.DateTimeOffset Datum { get; set; }
        public decimal Verbrauch { get; set; }
        public System.Guid? Projekt_ID { get; set; }
        public string SigningKey { get; set; }
    }
    public class OldMaterialverbrauchMessage : OldTableData
    {
        public System.Guid User_SID { get; set; }
        public System.Guid Message_ID { get; set; }
        public required string Spulennummer { get; set; }
        public required string Bewegungsnummer { get; set; }
        public System.DateTimeOffset Datum { get; set; }
        public decimal Verbrauch { get; set; }
        public System.Guid? Projekt_ID { get; set; }
        public string SigningKey { get; set; }
    }
}
