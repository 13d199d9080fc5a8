/*
 * Maps a PLZ to an Ort under a string Land_ID, which has the same type as the Item_ID of
 * LandKonfiguration. Its own Item_ID is a Guid.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class Postleitzahl : SysPropsBase
    {
        #region Properties

        public Guid Item_ID { get; set; }

        public string Land_ID { get; set; }

        public string PLZ { get; set; }

        public string Ort { get; set; }

        #endregion Properties
    }
}
