using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Outbound message to the tracking service; Vorgang_ID points to the record being reported,
    /// and SendCount with the LastResponse fields records each retry.
    /// </summary>
    public class RALRANOR_OutboundTransaction : VersionedEntityBase
    {
        public Guid ID { get; set; }

        /// <summary>
        /// Die Art des Vorgangs
        /// </summary>
        public RALRANOR_OutboundTransactionVorgang Vorgang { get; set; }

        /// <summary>
        /// String mirror of Vorgang for the mapping; the setter parses case-insensitively and
        /// throws on a null or unknown name.
        /// </summary>
        public string VorgangString
        {
            get
            {
                return Vorgang.ToString();
            }
            set
            {
                // Enum.Parse also accepts a numeric string, so "7" is stored even though no member
                // has that value.
                Vorgang = (RALRANOR_OutboundTransactionVorgang)Enum.Parse(typeof(RALRANOR_OutboundTransactionVorgang), value, true);
            }
        }

        /// <summary>
        /// Die ID des zugehörigen Vorgangs
        /// </summary>
        public Guid Vorgang_ID { get; set; }

        /// <summary>
        /// Der aktuelle Status des Vorgangs 
        /// </summary>
        public RALRANOR_OutboundTransactionStatus Status { get; set; }

        /// <summary>
        /// String mirror of Status; renaming a member changes the stored text and breaks parsing of
        /// existing rows.
        /// </summary>
        public string StatusString
        {
            get
            {
                return Status.ToString();
            }
            set
            {
                Status = (RALRANOR_OutboundTransactionStatus)Enum.Parse(typeof(RALRANOR_OutboundTransactionStatus), value, true);
            }
        }

        /// <summary>
        /// Die Anzahl versuche den vorgang erfolgreich zu versenden
        /// </summary>
        public int SendCount { get; set; }

        /// <summary>
        /// Der Service an den der Vorgang gesendet wird.
        /// </summary>
        public RALRANOR_OutboundTransactionService Service { get; set; }

        /// <summary>
        /// Castsmethode zu String für das EDMX.
        /// </summary>
        public string ServiceString
        {
            get
            {
                return Service.ToString();
            }
            // Throws on any name other than the single defined service.
            set
            {
                Service = (RALRANOR_OutboundTransactionService)Enum.Parse(typeof(RALRANOR_OutboundTransactionService), value, true);
            }
        }

        /// <summary>
        /// Zeitstempel der letzten Antwort
        /// </summary>
        public DateTime? LastResponse { get; set; }

        /// <summary>
        /// Code des letzten Ergebnisses 
        /// </summary>
        public string LastResponseCode { get; set; }

        /// <summary>
        /// Statusnachricht der letzten Antwort
        /// </summary>
        public string LastResponseMessage { get; set; }

        /// <summary>
        /// Fehlermeldung der letzten Antwort
        /// </summary>
        public string LastResponseError { get; set; }
    }
}
