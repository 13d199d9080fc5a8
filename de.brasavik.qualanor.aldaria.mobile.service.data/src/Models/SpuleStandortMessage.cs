/*
 * Reports where one Spulennummer is at a DateTimeOffset, given as a street address plus decimal
 * Laengengrad and Breitengrad. It is sent under a User_SID with a SigningKey string.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class SpuleStandortMessage : SysPropsBase
    {
        #region Properties

        public Guid Message_ID { get; set; }

        public string Spulennummer { get; set; }

        public DateTimeOffset Datum { get; set; }

        public string Strasse { get; set; }

        public string Hausnummer { get; set; }

        public string PLZ { get; set; }

        public string Ort { get; set; }

        public string Land { get; set; }

        /// <summary>
        /// Both coordinates are non-nullable decimals, so an unassigned one reads as 0 rather than
        /// as missing.
        /// </summary>
        public decimal Laengengrad { get; set; }

        public decimal Breitengrad { get; set; }

        public Guid User_SID { get; set; }

        public string SigningKey { get; set; }

        #endregion Properties
    }
}
