/*
 * Ties one Spulennummer and Bewegungsnummer pair to a Projekt_ID, with lengths and material data,
 * for a User_SID, derived from SysPropsBase.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class ProjektSpule : SysPropsBase
    {
        #region Properties

        public string Spulennummer { get; set; }

        public string Bewegungsnummer { get; set; }

        /// <summary>
        /// Both lengths are nullable here, unlike the non-null decimals of Spulenlieferung.
        /// </summary>
        public decimal? Lieferlaenge { get; set; }

        public decimal? Restlaenge { get; set; }

        public string LaengeEinheit { get; set; }

        public string Material { get; set; }

        public string MaterialIndBez { get; set; }

        public Guid Projekt_ID { get; set; }

        public string QUALANORType { get; set; }

        public Guid User_SID { get; set; }

        #endregion Properties
    }
}
