/*
 * Adds EMail, FriendlyName, Firma and Telefon for one User_SID as a plain property set derived
 * from SysPropsBase, kept apart from the User class.
 */
using de.brasavik.common.mobile.service.data;
using System;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class UserDetails : SysPropsBase
    {
        #region Properties

        public Guid User_SID { get; set; }

        public string EMail { get; set; }

        public string FriendlyName { get; set; }

        public string Firma { get; set; }

        public string Telefon { get; set; }

        #endregion Properties
    }
}
