using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Alternative customer data for a Freimeldung, linked through
    /// RALRANOR_Freimeldung.Kundendaten_ID. LKZ holds the country code.
    /// </summary>
    public class RALRANOR_FreimeldungKundendaten : VersionedEntityBase
    {
        /// <summary>
        /// ID der Kundendaten
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Die Kundennummer des auslösenden Kunden
        /// </summary>
        public string Kundennummer { get; set; }


        /// <summary>
        /// AbweichenderName
        /// </summary>
        public string AdresseName { get; set; }

        /// <summary>
        /// AddName
        /// </summary>
        public string AdresseNameZusatz { get; set; }

        /// <summary>
        /// Strasse
        /// </summary>
        public string Strasse { get; set; }

        /// <summary>
        /// Hausnummer
        /// </summary>
        public string Hausnummer { get; set; }

        /// <summary>
        /// Strassenzusatz
        /// </summary>
        public string StrasseZusatz { get; set; }

        /// <summary>
        /// Land
        /// </summary>
        public string LKZ { get; set; }

        /// <summary>
        /// PLZ
        /// </summary>
        public string PLZ { get; set; }

        /// <summary>
        /// Ort
        /// </summary>
        public string Ort { get; set; }


    }
}
