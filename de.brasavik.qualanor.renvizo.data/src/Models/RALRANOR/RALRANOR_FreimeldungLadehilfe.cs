using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Möglichkeit, mehrere Ladehilfen zur Verpackung einer Freimeldung anzugeben
    /// </summary>
    public class RALRANOR_FreimeldungLadehilfe : VersionedEntityBase
    {
        /// <summary>
        /// ID der Ladehilfe, die verwendet wurde
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// ID der zugehörigen abholungsdaten
        /// </summary>
        public Guid Abholdaten_ID { get; set; }

        /// <summary>
        /// Abholungsdaten
        /// </summary>
        public virtual RALRANOR_FreimeldungAbholdaten Abholdaten { get; set; }

        /// <summary>
        /// Die eingesetzte Ladehilfe
        /// </summary>
        public string Ladehilfe { get; set; }

    }
}
