/*
 * Holds an AbholadresseKonfiguration record that UserSpecificAppDbContext.SynchronizeAsync pulls
 * from the service into usersyncstore2.db. The record carries an address, a customer number,
 * contact fields, Ladehilfe, Bemerkung and two Von/Bis time pairs.
 * AbholadresseKonfigurationConfiguration describes its EF Core table mapping.
 */
using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public class AbholadresseKonfiguration : ServiceTableData
    {
        public System.Guid? Item_ID { get; set; }

        public string? Bezeichnung { get; set; }

        public string? AdresseName { get; set; }
        public string? AdresseNameZusatz { get; set; }
        public string? Strasse { get; set; }
        public string? Hausnummer { get; set; }
        public string? PLZ { get; set; }
        public string? Ort { get; set; }
        public string? Land { get; set; }
        public System.Guid? User_SID { get; set; }
        public string? Kundennummer { get; set; }

        /// <summary>
        /// These are nullable Von/Bis pairs, while the matching Abholdaten fields of
        /// FreimeldungMessage are non-nullable.
        /// </summary>
        public System.DateTime? AbholzeitMontagBisDonnerstagVon { get; set; }
        public System.DateTime? AbholzeitMontagBisDonnerstagBis { get; set; }
        public System.DateTime? AbholzeitFreitagVon { get; set; }
        public System.DateTime? AbholzeitFreitagBis { get; set; }

        public string? AnsprechpartnerName { get; set; }
        public string? AnsprechpartnerEmail { get; set; }
        public string? AnsprechpartnerTelefon { get; set; }

        public string? Ladehilfe { get; set; }
        public string? Bemerkung { get; set; }
    }
    /// <summary>
    /// Maps the entity to table AbholadresseKonfiguration with the string Id from
    /// OfflineClientEntity as its key. IsRequired(false) keeps AdresseNameZusatz a nullable column,
    /// matching its string? type.
    /// </summary>
    public class AbholadresseKonfigurationConfiguration : IEntityTypeConfiguration<AbholadresseKonfiguration>
    {
        public void Configure(EntityTypeBuilder<AbholadresseKonfiguration> builder)
        {
            builder.ToTable("AbholadresseKonfiguration");
            builder.HasKey(a => a.Id);
            
            builder.Property(a => a.AdresseNameZusatz).IsRequired(false);
        }
    }
}
