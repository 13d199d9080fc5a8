using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Gelieferte Spulen (ersatzweise für den Druckbogen)
    /// </summary>
    public class GelieferteSpule : VersionedEntityBase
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
        /// Lieferjahr
        /// </summary>
        public Int32 Lieferjahr { get; set; }


        /// <summary>
        /// Liefermonat
        /// </summary>
        public Int32 Liefermonat { get; set; }


        /// <summary>
        /// Anzahl
        /// </summary>
        public Int32 Anzahl { get; set; }
    }
}
