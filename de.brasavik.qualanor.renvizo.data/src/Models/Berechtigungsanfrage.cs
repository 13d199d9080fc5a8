using de.brasavik.qualanor.renvizo.data.Models.Auth;
using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Eine Anfrage, die der Benutzer für das Recht auf Zugang zu einem Kunden gestellt hat
    /// </summary>
    public class Berechtigungsanfrage : VersionedEntityBase
    {
        /// <summary>
        /// ID der Berechtigung
        /// </summary>
        public Guid ID { get; set; }



        /// <summary>
        /// ID des Users, der die Anfrage gestellt hat
        /// </summary>
        public Guid User_SID { get; set; }

        /// <summary>
        /// Der Benutzer, der diese Anfrage gestellt hat
        /// </summary>
        public virtual User User { get; set; }



        /// <summary>
        /// Datum der Anfrage
        /// </summary>
        public DateTime Datum { get; set; }



        /// <summary>
        /// Die Kundennummer zu bei dem der Benutzer ein Recht beantragt
        /// </summary>
        public string Kundennummer { get; set; }

        /// <summary>
        /// Der Kunde, um den es bei der Berechtigungsanfrage geht
        /// </summary>
        public virtual Kunde Kunde { get; set; }



        /// <summary>
        /// Status als String
        /// </summary>
        public string StatusString
        {
            // String mirror of Status for storage. The enum is not nullable, so it always yields a
            // member name.
            get
            {
                return Status.ToString();
            }

            set
            {
                // Parsing ignores case. Null or an unknown name throws, so every stored value must
                // match a BerechtigungsanfrageStatus member.
                Status = (BerechtigungsanfrageStatus)Enum.Parse(typeof(BerechtigungsanfrageStatus), value, true);
            }
        }

        /// <summary>
        /// Status des Berechtigungsgesuchs
        /// </summary>
        public BerechtigungsanfrageStatus Status { get; set; }



        /// <summary>
        /// ID des Users, der diese Anfrage bearbeitet hat
        /// </summary>
        public Guid? BearbeitetDurch_SID { get; set; }

        /// <summary>
        /// Der Benutzer, der diese Anfrage bearbeitet hat
        /// </summary>
        public virtual User BearbeitetDurch { get; set; }

    }
}
