/*
 * Names a single Spulennummer and Bewegungsnummer pair with a Projekt_ID and a Message_ID, whereas
 * the add message carries many numbers in one string.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class ProjektSpuleDeleteMessage : SysPropsBase
    {
        #region Properties

        public Guid Message_ID { get; set; }

        public string Spulennummer { get; set; }

        public string Bewegungsnummer { get; set; }

        public Guid Projekt_ID { get; set; }
        #endregion Properties
    }
}
