using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Sprachspezifische Bezeichnungen für die einzelnen Länder
    /// </summary>
    public class LandBezeichnung : VersionedEntityBase
    {
        /// <summary>
        /// ID der Bezeichnung
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Das zugehörige Land (Fremdschlüssel). Entspricht dem ISO-Code
        /// </summary>
        public string Land_ID { get; set; }

        /// <summary>
        /// Das zugehörige Land
        /// </summary>
        public virtual Land Land { get; set; }

        /// <summary>
        /// Die Sprache der Bezeichnung (eg. de, en, es, fr)
        /// </summary>
        public string Sprache { get; set; }

        /// <summary>
        /// Bezeichnung des Landes
        /// </summary>
        public string Bezeichnung { get; set; }
    }
}
