using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Ein Recht oder Berechtigung zur Verwendungs/Einsicht von Systemfunktionen
    /// </summary>
    public class Anwendungsrecht : VersionedEntityBase
    {
        /// <summary>
        /// ID des Rechtes
        /// </summary>
        public Guid ID { get; set; }


        /// <summary>
        /// Bezeichnung des Rechtes. Die Bezeichnung muss eindeutig sein.
        /// </summary>
        public string Bezeichnung { get; set; }

        /// <summary>
        /// Reihenfolgenschlüssel
        /// </summary>
        public Int32 Index { get; set; }


        /// <summary>
        /// Detaillierte Erklärung, welche Systemfunktionen durch dieses Recht repräsentiert werden
        /// </summary>
        public string Beschreibung { get; set; }


        /// <summary>
        /// Vergebene Rechte
        /// </summary>
        public virtual ICollection<UserCredits> UserCredits { get; set; }

    }
}
