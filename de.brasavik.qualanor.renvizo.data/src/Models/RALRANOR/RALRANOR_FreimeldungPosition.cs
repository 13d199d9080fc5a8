using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Freimeldungsposition (einzelne Spulen / Wickelgüter)
    /// </summary>
    public class RALRANOR_FreimeldungPosition : VersionedEntityBase
    {
        /// <summary>
        /// ID der Position
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// ID der zugehörigen Freimeldung
        /// </summary>
        public Guid Freimeldung_ID { get; set; }

        /// <summary>
        /// Zugehörige Freimeldung
        /// </summary>
        public virtual RALRANOR_Freimeldung Freimeldung { get; set; }


        /// <summary>
        /// Spulennummer
        /// </summary>
        public string Spulennummer { get; set; }


        /// <summary>
        /// Artikelnummer
        /// </summary>
        public string QUALANORType { get; set; }


        /// <summary>
        /// Menge bei der selektiven Freimeldung
        /// </summary>
        public Int32? Menge { get; set; }

    }
}
