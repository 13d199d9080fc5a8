using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models.Auth
{
    /// <summary>
    /// Ein User des Web-Interfaces. Kann verschiedenen Rollen / Rechten haben.
    /// </summary>
    public class User : VersionedEntityBase
    {
        /// <summary>
        /// Die eindeutige SID des Benutzers. Wird als Schlüssel etc. verwendet.
        /// </summary>
        public Guid SID { get; set; }

        /// <summary>
        /// Login (Username) des Users
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Email des Users
        /// </summary>
        public string EMail { get; set; }

        /// <summary>
        /// Verschlüsseltes Passwort (werden nicht als Klartext gespeichert!)
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Salt für das Passwort
        /// </summary>
        public string PasswordSalt { get; set; }

        /// <summary>
        /// Nutzer muss das Passwort ändern!
        /// </summary>
        public DateTime? PasswordChange { get; set; }

        /// <summary>
        /// Benutzerkontostatus
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// Zugriff auf den Benutzerstatus über einen gemappten String
        /// </summary>
        public string StatusString
        {
            get
            {
                // String mirror of the account status for storage.
                return this.Status.ToString();
            }
            set
            {
                // Unlike the other string mirrors in this model, this parse is case-sensitive, so
                // "active" does not match "Active". Unknown or null text throws.
                this.Status = (Status)Enum.Parse(typeof(Status), value);
            }
        }

        /// <summary>
        /// Reset-Token für Passwort vergessen
        /// </summary>
        public string ResetToken { get; set; }

        /// <summary>
        /// Ein Aktivierungscode vom Admin von der Registrierung (wenn angelegt)
        /// </summary>
        public string InvitedRegistrationToken { get; set; }

        /// <summary>
        /// Ein Aktivierungscode zum Erstellen eines Benutzerkontos vom Konto selbst angelegt.
        /// </summary>
        public string SelfServiceRegistrationToken { get; set; }


        /// <summary>
        /// Zeitpunkt der letzten Bestätigung der AGB / Nutzungsbedingungen
        /// </summary>
        public DateTime? DatumZustimmungNutzungsbedingungen
        {
            get; set;
        }

        /// <summary>
        /// Zeitpunkt der letzten Bestätigung der Datenschutzbestimmungen
        /// </summary>
        public DateTime? DatumZustimmungDatenschutzbestimmungen
        {
            get; set;
        }

        /// <summary>
        /// Optional one-to-one details. The matching UserDetails row carries User_SID as its key.
        /// </summary>
        public virtual UserDetails UserDetails
        {
            get; set;
        }



        /// <summary>
        /// Berechtigungen des Benutzers
        /// </summary>
        public virtual ICollection<UserCredits> UserCredits { get; set; }

        /// <summary>
        /// Berechtigungen die dieser Benutzer gesetzt hat für andere Benutzer
        /// </summary>
        public virtual ICollection<UserCredits> UserCreditsCreatedBy { get; set; }

        /// <summary>
        /// Berechtigungsanfragen, die dieser Benutzer gestellt hat
        /// </summary>
        public virtual ICollection<Berechtigungsanfrage > Berechtigungsanfragen { get; set; }

    }
}
