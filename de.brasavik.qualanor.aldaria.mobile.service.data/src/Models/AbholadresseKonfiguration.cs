/*
 * Holds one stored pickup address with its contact data and pickup time windows as a plain
 * property set derived from SysPropsBase. No logic runs here, so any checks on these values happen
 * in the code that fills or reads an instance.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class AbholadresseKonfiguration : SysPropsBase
    {
        #region Properties

        public Guid Item_ID { get; set; }

        public string Bezeichnung { get; set; }

        public string AdresseName { get; set; }

        public string AdresseNameZusatz { get; set; }

        public string Strasse { get; set; }

        public string Hausnummer { get; set; }

        public string PLZ { get; set; }

        public string Ort { get; set; }

        public string Land { get; set; }

        /// <summary>
        /// Nullable, unlike the non-null User_SID on most other models here, so a record can exist
        /// with no User_SID value at all.
        /// </summary>
        public Guid? User_SID { get; set; }

        public string Kundennummer { get; set; }

        public DateTime AbholzeitMontagBisDonnerstagVon { get; set; }

        public DateTime AbholzeitMontagBisDonnerstagBis { get; set; }

        public DateTime AbholzeitFreitagVon { get; set; }

        public DateTime AbholzeitFreitagBis { get; set; }

        public string AnsprechpartnerName { get; set; }

        public string AnsprechpartnerEmail { get; set; }

        public string AnsprechpartnerTelefon { get; set; }

        public string Ladehilfe { get; set; }

        public string Bemerkung { get; set; }
        #endregion Properties
    }
}
