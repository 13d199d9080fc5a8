using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Ein Spulenhersteller bzw. Spulenlieferant der im Entlastungsverfahren von RALRANOR im Auftrag von QUALANOR entsorgt wird
    /// </summary>
    public class SpulenHersteller : VersionedEntityBase
    {
        /// <summary>
        /// Ein dreistelliger alphanumerischer Kunden-Code der genutzt wird, um die Spulensysteme von
        /// Spulenlieferungen der RALRANOR den Herstellern zuzuweisen
        /// </summary>
        public String HerstellerCode { get; set; }





        /// <summary>
        /// Die GLN-Nummer zur eindeutigen Identifikation des Herstellers (lediglich min. 3 chars Länge)
        /// </summary>
        public String ILN { get; set; }





        /// <summary>
        /// Spulen dieses Herstellers
        /// </summary>
        public virtual ICollection<Spule> Spulen { get; set; }

    }
}
