/*
 * Records a logout for one User_SID with a Message_ID and a DateTimeOffset, and carries a
 * PublicKey and a SigningKey, both held as strings.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class LogoutMessage : SysPropsBase
    {
        #region Properties

        public Guid Message_ID { get; set; }

        public DateTimeOffset Datum { get; set; }

        public Guid User_SID { get; set; }        

        public string PublicKey { get; set; }

        public string SigningKey { get; set; }

        #endregion
    }
}
