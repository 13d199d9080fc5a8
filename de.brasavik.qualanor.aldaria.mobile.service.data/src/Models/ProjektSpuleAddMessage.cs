/*
 * Carries several Spulennummern in a single string with a target Projekt_ID and a Message_ID.
 * Unlike the delete message, it has no Bewegungsnummer.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class ProjektSpuleAddMessage : SysPropsBase
    {
        #region Properties

        public Guid Message_ID { get; set; }

        public string Spulennummern { get; set; }

        public Guid Projekt_ID { get; set; }
        #endregion Properties
    }
}
