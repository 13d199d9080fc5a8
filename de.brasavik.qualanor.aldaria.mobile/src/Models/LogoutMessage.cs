/*
 * Defines LogoutMessage, which AppDbContext pushes as an IMessage carrying SigningKey and
 * PublicKey, and OldLogoutMessage, which has the same fields on OldTableData for OldDbContext.
 */
using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public class LogoutMessage : ServiceTableData
        , AppDbContext.IMessage
    {
        public LogoutMessage()
            : base()
        { }

        /// <summary>
        /// As in FreimeldungMessage, Id is the hyphenated string of the same Guid as Message_ID.
        /// </summary>
        public LogoutMessage(Guid id)
            : base()
        {
            this.Message_ID = id;
            this.Id = id.ToString();
        }
        public System.Guid Message_ID { get; set; }

        public System.DateTimeOffset Datum { get; set; }

        public System.Guid User_SID { get; set; }

        public string SigningKey { get; set; }
        public string PublicKey { get; set; }
    }
    public class OldLogoutMessage : OldTableData
    {
        public System.Guid Message_ID { get; set; }

        public System.DateTimeOffset Datum { get; set; }

        public System.Guid User_SID { get; set; }

        public string SigningKey { get; set; }
        public string PublicKey { get; set; }
    }
}
