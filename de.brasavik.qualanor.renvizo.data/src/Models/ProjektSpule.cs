using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Eine Spule, die in einem Projekt verbaut wird, oder zur Verwendung im Projekt bestimmt ist
    /// </summary>
    public class ProjektSpule : VersionedEntityBase
    {
        /// <summary>
        /// ID der einzelnen Projektspulen
        /// </summary>
        public Guid ID { get; set; }



        /// <summary>
        /// ID des Projektes, dem die Spule zugehörig ist
        /// </summary>
        public Guid Projekt_ID { get; set; }

        /// <summary>
        /// Das Projekt, dem die Spule zugehörig ist
        /// </summary>
        public virtual Projekt Projekt { get; set; }




        /// <summary>
        /// Spulennummer der Spule
        /// </summary>
        public string Spulennummer { get; set; }

        /// <summary>
        /// Bewegungsnummer der Spule
        /// </summary>
        public string Bewegungsnummer { get; set; }

        /// <summary>
        /// Relation zur Spulenlieferung
        /// </summary>
        public virtual Spulenlieferung Spulenlieferung { get; set; }


    }
}
