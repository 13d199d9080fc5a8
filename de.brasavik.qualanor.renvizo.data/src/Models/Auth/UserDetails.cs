using System;

namespace de.brasavik.qualanor.renvizo.data.Models.Auth
{
    /// <summary>
    /// Zusätzliche Details zum Benutzer
    /// </summary>
    public class UserDetails : VersionedEntityBase
    {
        /// <summary>
        /// SID des Benutzers
        /// </summary>
        public Guid User_SID { get; set; }

        /// <summary>
        /// Das User-Objekt, zu dem Details gelten
        /// </summary>
        public virtual User User { get; set; }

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
        /// Mobilfunk-/Telefonnummer
        /// </summary>
        public string Mobil { get; set; }

        /// <summary>
        /// Firmenname
        /// </summary>
        public string Firma { get; set; }

        /// <summary>
        /// Aufgabe/Position im Unternehmen
        /// </summary>
        public string Position { get; set; }

        /// <summary>
        /// Ist der Benutzer ein Gast?
        /// </summary>
        public Boolean IsGuest { get; set; }

        /// <summary>
        /// Sprache als String
        /// </summary>
        public string SpracheString
        {
            // String mirror of Sprache for storage. The enum is not nullable, so it always yields
            // a name.
            get
            {
                return Sprache.ToString();
            }
            set
            {
                // Parsing ignores case. Null or an unknown name throws ArgumentException or
                // ArgumentNullException.
                Sprache = (Sprache)Enum.Parse(typeof(Sprache), value, true);
            }
        }

        /// <summary>
        /// Sprache des Nutzers
        /// </summary>
        public Sprache Sprache { get; set; }



        /// <summary>
        /// Anrede als String
        /// </summary>
        public string AnredeString
        {
            get
            {
                // Null salutation maps to null text, so a stored null round-trips unchanged.
                return Anrede?.ToString();
            }
            set
            {
                // Null clears the salutation. Any other text is parsed ignoring case and throws
                // when it matches no UserDetailsAnrede member.
                Anrede = value != null ? (UserDetailsAnrede)Enum.Parse(typeof(UserDetailsAnrede), value, true) : (UserDetailsAnrede?)null;
            }
        }


        /// <summary>
        /// Anrede
        /// </summary>
        public UserDetailsAnrede? Anrede { get; set; }


    }
}
