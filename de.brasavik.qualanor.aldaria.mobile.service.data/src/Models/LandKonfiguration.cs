/*
 * Pairs a Bezeichnung with an Item_ID that is a string here, unlike the Guid Item_ID of the other
 * models.
 */
using System;
using de.brasavik.common.mobile.service.data;


namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class LandKonfiguration : SysPropsBase
    {
        #region Properties

        public String Item_ID { get; set; }

        public String Bezeichnung { get; set; }

        #endregion Properties
    }
}
