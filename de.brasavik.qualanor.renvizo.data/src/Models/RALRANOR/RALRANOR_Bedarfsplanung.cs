using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Bedarfsplanung
    /// </summary>
    public class RALRANOR_Bedarfsplanung : VersionedEntityBase
    {
        /// <summary>
        /// Die ID der Bedarfsplanung
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Datum der Meldung des Bedarfs
        /// </summary>
        public DateTime Datum { get; set; }

        /// <summary>
        /// Kundennummer
        /// </summary>
        public string Kundennummer { get; set; }

        /// <summary>
        /// Herkunftssystem
        /// </summary>
        public string Herkunftssystem { get; set; }



        /// <summary> 
        /// Positionen
        /// </summary>
        public virtual ICollection<RALRANOR_BedarfsplanungPosition> Positionen { get; set; }
    }
}
