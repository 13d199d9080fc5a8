using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Eine einzelne Spule, die alle Kunden von einem spezifischen Hersteller erhalten können 
    /// </summary>
    public class Spule : VersionedEntityBase
    {
        /// <summary>
        /// Die eindeutige Spulennummer der Spule
        /// </summary>
        public string Spulennummer { get; set; }



        /// <summary>
        /// Hersteller Code, der diese Spule geliefert hat
        /// </summary>
        public string HerstellerCode { get; set; }

        /// <summary>
        /// Der Hersteller, der diese Spule geliefert hat
        /// </summary>
        public virtual SpulenHersteller Hersteller { get; set; }



        /// <summary>
        /// QUALANORType
        /// </summary>
        public String QUALANORType { get; set; }

        /// <summary>
        /// Flanschdurchmesser
        /// </summary>
        public int? Flansch { get; set; }

        /// <summary>
        /// Typ
        /// </summary>
        public String Typ { get; set; }




        /// <summary>
        /// Alle jemals ausgelieferten Lieferung-/Kunden-Kombinationen dieser Spule
        /// </summary>
        public virtual ICollection<Spulenlieferung> Spulenlieferungen { get; set; }
    }
}
