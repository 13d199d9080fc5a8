using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Lieferanschrift einer Bestellung; referenziert über RALRANOR_Bestellung.Lieferanschrift_ID.
    /// </summary>
    public class RALRANOR_BestellungLieferanschrift : VersionedEntityBase
    {
        /// <summary>
        /// Id der Lieferanschrift
        /// </summary>
        public Guid ID { get; set; }
    }
}
