using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Pick-up address keyed by an int. It does not derive from VersionedEntityBase. Migriert flags
    /// whether the row has been carried over.
    /// </summary>
    public class WebfreimeldungAbholadresse
    {
        /// <summary>
        /// ID der Abholadresse
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Migriert
        /// </summary>
        public bool Migriert { get; set; }

        /// <summary>
        /// Kundennummer
        /// </summary>
        public string Kundennummer { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// NameZusatz
        /// </summary>
        public string NameZusatz { get; set; }

        /// <summary>
        /// Straße
        /// </summary>
        public string Strasse { get; set; }

        /// <summary>
        /// StraßeZusatz
        /// </summary>
        public string StrasseZusatz { get; set; }

        /// <summary>
        /// Land
        /// </summary>
        public string Land { get; set; }

        /// <summary>
        /// PLZ
        /// </summary>
        public string PLZ { get; set; }

        /// <summary>
        /// Ort
        /// </summary>
        public string Ort { get; set; }

        /// <summary>
        /// Telefon
        /// </summary>
        public string Telefon { get; set; }

        /// <summary>
        /// Ansprechpartner
        /// </summary>
        public string Ansprechpartner { get; set; }

        /// <summary>
        /// Bemerkung
        /// </summary>
        public string Bemerkung { get; set; }

        /// <summary>
        /// AbholzeitMontagBisDonnerstagVon
        /// </summary>
        public DateTime AbholzeitMontagBisDonnerstagVon { get; set; }

        /// <summary>
        /// AbholzeitMontagBisDonnerstagBis
        /// </summary>
        public DateTime AbholzeitMontagBisDonnerstagBis { get; set; }

        /// <summary>
        /// AbholzeitFreitagVon
        /// </summary>
        public DateTime AbholzeitFreitagVon { get; set; }

        /// <summary>
        /// AbholzeitFreitagBis
        /// </summary>
        public DateTime AbholzeitFreitagBis { get; set; }
    }
}
