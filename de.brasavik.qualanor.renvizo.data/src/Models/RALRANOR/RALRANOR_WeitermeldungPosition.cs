using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Position einer Weitermeldung (eine einzelne Spule oder was auch immer)
    /// </summary>
    public class RALRANOR_WeitermeldungPosition : VersionedEntityBase
    {
        /// <summary>
        /// ID der Position
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// ID der zugehörigen Weitermeldung
        /// </summary>
        public Guid Weitermeldung_ID { get; set; }

        /// <summary>
        /// Zugehörige Weitermeldung
        /// </summary>
        public virtual RALRANOR_Weitermeldung Weitermeldung { get; set; }



        /// <summary>
        /// Spulennummer
        /// </summary>
        public string Spulennummer { get; set; }



        /// <summary>
        /// Artikelnummer
        /// </summary>
        public string QUALANORType { get; set; }


       

        /// <summary>
        /// Wickelgut
        /// </summary>
        public string Wickelgut { get; set; }
        


        /// <summary>
        /// Kunden-Materialartikelnr. des Wickelgutes
        /// </summary>
        public string KundenMaterialArtikelNr { get; set; }



        /// <summary>
        /// Erwarteter Restlaenge
        /// </summary>
        public decimal? RestlaengeInMeter { get; set; }



        /// <summary>
        /// Bei der Mengenweitermeldung kann der Kunde innerhalb der erfassten Menge auswahlen ob seine eigene Spule verwendet werden soll
        /// oder die aus dem Bestand. In diesem Fall muss eine Aussnahme in den Entlastungsergebnissen und in den Stammdaten beachtet werden,
        /// die sich aus dem Umstand ergibt, dass eine falsche Spulennummer vom Kunden angegeben wurde
        /// </summary>
        public bool IsAusBestand { get; set; }

        

        

    }
}
