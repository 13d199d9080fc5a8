/*
 * Plain carrier of three GUID keys, a customer number and a second user SID; unlike the other
 * models here, it does not derive from VersionedEntityBase.
 */
using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    public class UserCreditsXUserCreditsByKundennummerAnwendungsrecht
    {
        public System.Guid ID { get; set; }
        public System.Guid User_SID { get; set; }
        public System.Guid Anwendungsrecht_ID { get; set; }
        public string Kundennummer { get; set; }
        public Guid User_SID2 { get; set; }
    }

}
