/*
 * Holds a Spulennummer and Bewegungsnummer pair with its Kundennummer, Lieferscheinnummer,
 * Lieferdatum, Status, material and lengths, plus an IsFreigemeldet flag, for one User_SID.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class Spulenlieferung : SysPropsBase
    {
        #region Properties

        public string Spulennummer { get; set; }

        public string Bewegungsnummer { get; set; }

        public string Kundennummer { get; set; }

        public string Lieferscheinnummer { get; set; }

        public string BstZeichen { get; set; }

        public DateTime Lieferdatum { get; set; }

        public string Status { get; set; }

        public string Material { get; set; }

        public decimal Lieferlaenge { get; set; }

        public string LaengeEinheit { get; set; }

        public decimal Restlaenge { get; set; }

        public string MaterialIndBez { get; set; }

        public bool IsFreigemeldet { get; set; }

        /// <summary>
        /// Nullable here although ProjektSpule requires it. ProjektBezeichnung beside it is a plain
        /// string, not a link to Projekt.
        /// </summary>
        public Guid? Projekt_ID { get; set; }

        public string ProjektBezeichnung { get; set; }

        public Guid User_SID { get; set; }
        #endregion Properties
    }
}
