/*
 * Carries one Freimeldung as a flat property set derived from SysPropsBase. The pickup address,
 * contact and time windows sit under an Abholdaten prefix and mostly mirror the fields of
 * AbholadresseKonfiguration, with AbholdatenLKZ where that class has Land.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class FreimeldungMessage : SysPropsBase
    {
        #region Properties

        public Guid User_SID { get; set; }

        public Guid Message_ID { get; set; }

        public DateTime Freimeldedatum { get; set; }

        public string Kundennummer { get; set; }

        public string FreimelderName { get; set; }

        public string FreimelderEmail { get; set; }

        public string FreimelderTelefon { get; set; }

        public string AbholdatenAdresseName { get; set; }

        public string AbholdatenAdresseNameZusatz { get; set; }

        public string AbholdatenStrasse { get; set; }

        public string AbholdatenHausnummer { get; set; }

        public string AbholdatenLKZ { get; set; }

        public string AbholdatenPLZ { get; set; }

        public string AbholdatenOrt { get; set; }

        public string AbholdatenBemerkung { get; set; }

        public string AbholdatenAnsprechpartnerName { get; set; }

        public string AbholdatenAnsprechpartnerTelefon { get; set; }

        public string AbholdatenAnsprechpartnerEmail { get; set; }

        /// <summary>
        /// The four window properties are non-nullable DateTime, so an unset one reads as
        /// DateTime.MinValue rather than null. Only AbholdatenSpaetesterAbholtermin can be left
        /// empty.
        /// </summary>
        public DateTime AbholdatenAbholzeitMontagBisDonnerstagVon { get; set; }

        public DateTime AbholdatenAbholzeitMontagBisDonnerstagBis { get; set; }

        public DateTime AbholdatenAbholzeitFreitagVon { get; set; }

        public DateTime AbholdatenAbholzeitFreitagBis { get; set; }

        public DateTime? AbholdatenSpaetesterAbholtermin { get; set; }

        public string Ladehilfe { get; set; }

        /// <summary>
        /// All positions travel in this one string, so any splitting into single items is left to
        /// the code that builds or reads the message.
        /// </summary>
        public string Positionen { get; set; }

        public string SigningKey { get; set; }

        public string Sprache { get; set; }

        /// <summary>
        /// Defaults to false when never assigned.
        /// </summary>
        public bool AbholadresseSpeichern { get; set; }

        #endregion

    }
}
