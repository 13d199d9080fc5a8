using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Postal address with an optional exact position. Laengengrad and Breitengrad may be null;
    /// Land_ID holds the ISO code that keys Land.
    /// </summary>
    public class Adresse : VersionedEntityBase
    {
        /// <summary>
        /// ID der Import-Adresse
        /// </summary>
        public Guid ID { get; set; }


        /// <summary>
        /// PFand-/Abholadresse Strasse
        /// </summary>
        public string Strasse { get; set; }

        /// <summary>
        /// Abholadresse Hausnummer
        /// </summary>
        public string Hausnummer { get; set; }

        /// <summary>
        /// PFand-/Abholadresse Strssenzusatz
        /// </summary>
        public string StrasseZusatz { get; set; }

        /// <summary>
        /// PFand-/Abholadresse Ort
        /// </summary>
        public string Ort { get; set; }

        /// <summary>
        /// PFand-/Abholadresse PLZ
        /// </summary>
        public string PLZ { get; set; }

        /// <summary>
        /// PFand-/Abholadresse ISO-Landcode - Zugriff ID
        /// </summary>
        public string Land_ID { get; set; }





        /// <summary>
        /// Optionale Angabe zu garantierter Längengrad
        /// </summary>
        public decimal? Laengengrad { get; set; }

        /// <summary>
        /// Optionale Angabe zu garantierter Breitengrad
        /// </summary>
        public decimal? Breitengrad { get; set; }


        /// <summary>
        /// Das Land der Adresse
        /// </summary>
        public virtual Land Land { get; set; }

    }
}
