/*
 * Shares the Guid Item_ID, Bezeichnung, Firma and User_SID of Projekt. It adds a Kundennummer and
 * an int SpulenCount that is stored here, not computed.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class ProjektKonfiguration : SysPropsBase
    {
        #region Properties

        public Guid Item_ID { get; set; }

        public string Bezeichnung { get; set; }

        public string Firma { get; set; }

        public int SpulenCount { get; set; }

        public string Kundennummer { get; set; }

        public Guid User_SID { get; set; }

        #endregion Properties
    }
}
