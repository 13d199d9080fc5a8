using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Country keyed by its ISO code as a string rather than a Guid. Bezeichnungen holds the names
    /// in other languages.
    /// </summary>
    public class Land : VersionedEntityBase
    {
        /// <summary>
        /// ISO-Landcode
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Kurze Bezeichnung des Landes in Deutsch
        /// </summary>
        public string Bezeichnung { get; set; }


        /// <summary>
        /// Ländername in verschiedenen Sprachen
        /// </summary>
        public virtual ICollection<LandBezeichnung> Bezeichnungen { get; set; }

    }
}
