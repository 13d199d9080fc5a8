using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Umsatz mit nur den Systemspulen
    /// </summary>
    public class UmsatzSystemspule : VersionedEntityBase
    {
        /// <summary>
        /// ID des Kunden
        /// </summary>
        public string Kundennummer { get; set; }


        /// <summary>
        /// Der Kunde
        /// </summary>
        public virtual Kunde Kunde { get; set; }


        /// <summary>
        /// Artikelgruppe
        /// SPULsys
        /// </summary>
        public string Artikelgruppe { get; set; }


        /// <summary>
        /// Umsatzjahr
        /// </summary>
        public Int32 UmsatzJahr { get; set; }


        /// <summary>
        /// Umsatzsumme
        /// </summary>
        public decimal Umsatz { get; set; }

    }
}
