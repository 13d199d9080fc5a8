using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Rückgabeverhalten des Kunden
    /// </summary>
    public class Rueckgabeverhalten : VersionedEntityBase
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
        /// Entlastungsjahr
        /// </summary>
        public Int32 Entlastungsjahr { get; set; }


        /// <summary>
        /// Entlastungsmonat
        /// </summary>
        public Int32 Entlastungsmonat { get; set; }


        /// <summary>
        /// Archivierungsgrenze 3m
        /// </summary>
        public Int32 M3 { get; set; }


        /// <summary>
        /// Archivierungsgrenze 6m 
        /// </summary>
        public Int32 M6 { get; set; }

        /// <summary>
        /// Archivierungsgrenze 9m 
        /// </summary>
        public Int32 M9 { get; set; }

        /// <summary>
        /// Archivierungsgrenze 12m
        /// </summary>
        public Int32 M12 { get; set; }

        /// <summary>
        /// Archivierungsgrenze 15m 
        /// </summary>
        public Int32 M15 { get; set; }

        /// <summary>
        /// mehr als 16
        /// </summary>
        public Int32 ABM16 { get; set; }

        /// <summary>
        /// Nicht zurückgegeben
        /// </summary>
        public Int32 NichtZurueckgegeben { get; set; }

        /// <summary>
        /// Gesamt
        /// </summary>
        public Int32 GESAMTAnzahl { get; set; }
    }
}
