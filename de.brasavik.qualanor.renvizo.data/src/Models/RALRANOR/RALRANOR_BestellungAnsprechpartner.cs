using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Ansprechpartner einer Bestellung; referenziert über RALRANOR_Bestellung.Ansprechpartner_ID.
    /// </summary>
    public class RALRANOR_BestellungAnsprechpartner : VersionedEntityBase
    {
        /// <summary>
        /// Id des Ansprechpartners
        /// </summary>
        public Guid ID { get; set; }
    }
}
