/*
 * Reports a decimal Verbrauch for one Spulennummer and Bewegungsnummer pair at a DateTimeOffset.
 * It is sent under a User_SID and carries a SigningKey string.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class MaterialverbrauchMessage : SysPropsBase
    {
        #region Properties

        public Guid User_SID { get; set; }

        public Guid Message_ID { get; set; }

        public string Spulennummer { get; set; }

        public string Bewegungsnummer { get; set; }

        public DateTimeOffset Datum { get; set; }

        public decimal Verbrauch { get; set; }

        /// <summary>
        /// Nullable, so a message may name no Projekt_ID.
        /// </summary>
        public Guid? Projekt_ID { get; set; }

        public string SigningKey { get; set; }

        #endregion Properties
    }
}
