using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Contact person who submitted the Freimeldung. It is referenced through
    /// RALRANOR_Freimeldung.Freimelder_ID.
    /// </summary>
    public class RALRANOR_FreimeldungFreimelder : VersionedEntityBase
    {
        /// <summary>
        /// Id des Freimelders
        /// </summary>
        public Guid ID { get; set; }


        /// <summary>
        /// Name des Freimelders
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Email des Freimelders
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Telefon des Freimelders
        /// </summary>
        public string Telefon { get; set; }
    }
}
