using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Migration request for an existing user. Token confirms the request. A null CompletedDate
    /// means the request is still open, and a null MailSent means no mail has gone out.
    /// Kundennummern keeps all numbers in one string.
    /// </summary>
    public class WebfreimeldungMigration : VersionedEntityBase
    {
        /// <summary>
        /// Username des Bestandsnutzer, für den die Anmeldung freigeschalet werden soll
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Ein Token, dass die Bestätigung des Users berechtigt
        /// </summary>
        public Guid Token { get; set; }

        /// <summary>
        /// Datum, an dem die Anfrage als erledigt markiert und ausgeführt wurde
        /// </summary>
        public DateTimeOffset? CompletedDate { get; set; }


        /// <summary>
        /// Datum, wann die Bestätigungsmail an den Nutzer versendet wurde
        /// </summary>
        public DateTimeOffset? MailSent { get; set; }


        /// <summary>
        /// Vorname
        /// </summary>
        public string Vorname { get; set; }

        /// <summary>
        /// Nachname
        /// </summary>
        public string Nachname { get; set; }

        /// <summary>
        /// Telefonnummer
        /// </summary>
        public string Telefon { get; set; }

        /// <summary>
        /// Firma
        /// </summary>
        public string Firma { get; set; }

        /// <summary>
        /// Firma Zusatz
        /// </summary>
        public string FirmaZusatz { get; set; }

        /// <summary>
        /// Kundennummern auf die der Nutzer Zugriff haben soll
        /// </summary>
        public string Kundennummern { get; set; }
    }
}
