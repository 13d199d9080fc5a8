using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Einzelnes Merkmal der Bedarfsplanung
    /// </summary>
    public class RALRANOR_BedarfsplanungPosition : VersionedEntityBase
    {
        /// <summary>
        /// ID der Position
        /// </summary>
        public Guid ID { get; set; }


        /// <summary>
        /// Die ID der zugehörigen Bedarfsplanung
        /// </summary>
        public Guid Bedarfsplanung_ID { get; set; }

        /// <summary>
        /// Die Bedarfsplanung
        /// </summary>
        public virtual RALRANOR_Bedarfsplanung Bedarfsplanung { get; set; }


        /// <summary>
        /// Der Spulentyp
        /// </summary>
        public string QUALANORType { get; set; }

        /// <summary>
        /// Bedarfsjahr
        /// </summary>
        public Int32 Jahr { get; set; }

        /// <summary>
        /// Kalendarische Woche
        /// </summary>
        public Int32 KW { get; set; }

        /// <summary>
        /// Menge
        /// </summary>
        public Int32 Menge { get; set; }

    }
}
