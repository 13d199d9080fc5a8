using de.brasavik.qualanor.renvizo.data.Models.Auth;
using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Radius around an address that assigns drums to a project. Index tells several radii of one
    /// project apart; Radius is in kilometres, so 25 covers every point within 25 km of the
    /// address.
    /// </summary>
    public class ProjektGeoRadius : VersionedEntityBase
    {
        /// <summary>
        /// Eindeutige ID für den Projektgeoradius
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Projekt ID auf die der Radius zu beziehen ist
        /// </summary>
        public Guid Projekt_ID { get; set; }

        /// <summary>
        /// Das Projekt, auf das der Radius zu beziehen ist
        /// </summary>
        public virtual Projekt Projekt { get; set; }

        /// <summary>
        /// Index der den Radius identifiziert
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// ID der zugehörigen Adresse die als Mittelpunkt des Radius zu beziehen ist
        /// </summary>
        public Guid Adresse_ID { get; set; }

        /// <summary>
        /// Die Adresse, die als Mittelpunkt des Radius zu beziehen ist
        /// </summary>
        public virtual Adresse Adresse { get; set; }

        /// <summary>
        /// Radius in Kilometern, der sich vom Mittelpunkt der Adresse ausdehnt
        /// </summary>
        public int Radius { get; set; }



    }
}
