/*
 * Links a Kundennummer to a Firma, a Bezeichnung and a non-nullable User_SID as a plain property
 * set derived from SysPropsBase.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class KundeKonfiguration : SysPropsBase
    {
        #region Properties

        public string Kundennummer { get; set; }

        public string Firma { get; set; }

        public string Bezeichnung { get; set; }

        public Guid User_SID { get; set; }
        #endregion Properties
    }
}
