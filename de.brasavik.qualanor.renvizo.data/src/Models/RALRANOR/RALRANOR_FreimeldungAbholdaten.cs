using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Pick-up details for a Freimeldung. The pick-up windows are DateTime values for Monday to
    /// Thursday and for Friday. SpaetesterAbholtermin may be null. Ladehilfen list the packaging
    /// used.
    /// </summary>
    public class RALRANOR_FreimeldungAbholdaten : VersionedEntityBase
    {
        /// <summary>
        /// ID der Abholdaten
        /// </summary>
        public Guid ID { get; set; }


        /// <summary>
        /// Abweichender Name
        /// </summary>
        public string AdresseName { get; set; }

        /// <summary>
        /// Abweichender NameZusatz
        /// </summary>
        public string AdresseNameZusatz { get; set; }

        /// <summary>
        /// Abholadresse Strasse
        /// </summary>
        public string Strasse { get; set; }

        /// <summary>
        /// Abholadresse Hausnummer
        /// </summary>
        public string Hausnummer { get; set; }

        /// <summary>
        /// Abholadresse Strassenzusatz
        /// </summary>
        public string StrasseZusatz { get; set; }

        /// <summary>
        /// Abholadresse Land
        /// </summary>
        public string LKZ { get; set; }

        /// <summary>
        /// Abholadresse PLZ
        /// </summary>
        public string PLZ { get; set; }

        /// <summary>
        /// Abholadresse Ort
        /// </summary>
        public string Ort { get; set; }

        /// <summary>
        /// Abholung bemerkung
        /// </summary>
        public string Bemerkung { get; set; }


        /// <summary>
        /// Abholadresse Ansprechpartnername
        /// </summary>
        public string AnsprechpartnerName { get; set; }

        /// <summary>
        /// Abholadresse Ansprechpartner Email
        /// </summary>
        public string AnsprechpartnerEmail { get; set; }

        /// <summary>
        /// Abholadresse Ansprechpartner Telefon
        /// </summary>
        public string AnsprechpartnerTelefon { get; set; }



        /// <summary>
        /// Abholzeit
        /// </summary>
        public DateTime AbholzeitMontagBisDonnerstagVon { get; set; }

        /// <summary>
        /// Abholzeit
        /// </summary>
        public DateTime AbholzeitMontagBisDonnerstagBis { get; set; }

        /// <summary>
        /// Abholzeit
        /// </summary>
        public DateTime AbholzeitFreitagVon { get; set; }

        /// <summary>
        /// Abholzeit
        /// </summary>
        public DateTime AbholzeitFreitagBis { get; set; }



        /// <summary>
        /// Spätester Abholtermin
        /// </summary>
        public DateTime? SpaetesterAbholtermin { get; set; }

        /// <summary>
        /// Ladehilfen mit der die Waren verpackt wurden
        /// </summary>
        public virtual ICollection<RALRANOR_FreimeldungLadehilfe> Ladehilfen { get; set; }
    }
}
