/*
 * Defines FreimeldungMessage, which AppDbContext pushes because it implements IMessage.
 * OldFreimeldungMessage is a field-for-field copy on OldTableData that OldDbContext maps to
 * syncstore.db. OldTableData gives the Old* types the Id, timestamp and Version columns of the
 * synced base, but no Deleted flag and no default Id. FreimeldungPositionMessage is a plain class
 * outside any context.
 */
using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public class FreimeldungMessage : ServiceTableData
        , AppDbContext.IMessage
    {
        public FreimeldungMessage()
            : base()
        {
        }

        /// <summary>
        /// Uses one Guid for both Message_ID and Id. Guid.ToString() gives the hyphenated
        /// 8-4-4-4-12 form, unlike the 32-digit N form that OfflineClientEntity assigns by default.
        /// The parameterless constructor keeps that random N Id and leaves Message_ID as
        /// Guid.Empty.
        /// </summary>
        public FreimeldungMessage(Guid id)
            : base()
        {
            this.Message_ID = id;
            this.Id = id.ToString();
        }

        public System.Guid User_SID { get; set; }
        public System.Guid Message_ID { get; set; }

        public System.DateTime Freimeldedatum { get; set; }

        public string? Kundennummer { get; set; }
        public string? FreimelderName { get; set; }
        public string? FreimelderEmail { get; set; }
        public string? FreimelderTelefon { get; set; }
        public string? AbholdatenAdresseName { get; set; }
        public string? AbholdatenAdresseNameZusatz { get; set; }
        public string? AbholdatenStrasse { get; set; }
        public string? AbholdatenHausnummer { get; set; }
        public string? AbholdatenLKZ { get; set; }
        public string? AbholdatenPLZ { get; set; }
        public string? AbholdatenOrt { get; set; }
        public string? AbholdatenBemerkung { get; set; }
        public string? AbholdatenAnsprechpartnerName { get; set; }
        public string? AbholdatenAnsprechpartnerTelefon { get; set; }
        public string? AbholdatenAnsprechpartnerEmail { get; set; }
        /// <summary>
        /// These four are non-nullable, while the matching AbholadresseKonfiguration fields are
        /// nullable, so a null there needs a value before it can be copied here. Left unset, they
        /// hold DateTime.MinValue.
        /// </summary>
        public System.DateTime AbholdatenAbholzeitMontagBisDonnerstagVon { get; set; }
        public System.DateTime AbholdatenAbholzeitMontagBisDonnerstagBis { get; set; }
        public System.DateTime AbholdatenAbholzeitFreitagVon { get; set; }
        public System.DateTime AbholdatenAbholzeitFreitagBis { get; set; }
        public System.DateTime? AbholdatenSpaetesterAbholtermin { get; set; }
        public string? Ladehilfe { get; set; }
        public string? Positionen { get; set; }
        /// <summary>
        /// Fulfils AppDbContext.IMessage.SigningKey.
        /// </summary>
        public string? SigningKey { get; set; }
        public string? Sprache { get; set; }
        public bool AbholadresseSpeichern { get; set; }
    }

    /// <summary>
    /// EF Core takes Id as the key by naming convention, and OldDbContext stores UpdatedAt and
    /// CreatedAt as Unix seconds. Id starts as null, so it must be set before an entity is added.
    /// </summary>
    public abstract class OldTableData
    {
        public string Id { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        public string? Version { get; set; }
    }
    /// <summary>
    /// Has the same property names and types as FreimeldungMessage, so values can be copied across
    /// one property at a time.
    /// </summary>
    public class OldFreimeldungMessage : OldTableData
    {
        public System.Guid User_SID { get; set; }
        public System.Guid Message_ID { get; set; }

        public System.DateTime Freimeldedatum { get; set; }

        public string? Kundennummer { get; set; }
        public string? FreimelderName { get; set; }
        public string? FreimelderEmail { get; set; }
        public string? FreimelderTelefon { get; set; }
        public string? AbholdatenAdresseName { get; set; }
        public string? AbholdatenAdresseNameZusatz { get; set; }
        public string? AbholdatenStrasse { get; set; }
        public string? AbholdatenHausnummer { get; set; }
        public string? AbholdatenLKZ { get; set; }
        public string? AbholdatenPLZ { get; set; }
        public string? AbholdatenOrt { get; set; }
        public string? AbholdatenBemerkung { get; set; }
        public string? AbholdatenAnsprechpartnerName { get; set; }
        public string? AbholdatenAnsprechpartnerTelefon { get; set; }
        public string? AbholdatenAnsprechpartnerEmail { get; set; }
        public System.DateTime AbholdatenAbholzeitMontagBisDonnerstagVon { get; set; }
        public System.DateTime AbholdatenAbholzeitMontagBisDonnerstagBis { get; set; }
        public System.DateTime AbholdatenAbholzeitFreitagVon { get; set; }
        public System.DateTime AbholdatenAbholzeitFreitagBis { get; set; }
        public System.DateTime? AbholdatenSpaetesterAbholtermin { get; set; }
        public string? Ladehilfe { get; set; }
        public string? Positionen { get; set; }
        public string? SigningKey { get; set; }
        public string? Sprache { get; set; }
        public bool AbholadresseSpeichern { get; set; }
    }

    /// <summary>
    /// Has no Id and is the type of no DbSet in AppDbContext, OldDbContext or
    /// UserSpecificAppDbContext, so it never becomes a table of its own.
    /// </summary>
    public class FreimeldungPositionMessage
    {
        public string Spulennummer { get; set; }
        public string QUALANORType { get; set; }
        public int Menge { get; set; }
    }
}
