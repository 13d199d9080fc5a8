using System;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Request to look up a customer number. It stores the company and contact details as entered.
    /// Herkunftssystem names the system the request came from.
    /// </summary>
    public class RALRANOR_Kundennummersuche : VersionedEntityBase
    {
        /// <summary>
        /// Eindeutige ID eines Kundennummernsuchauftrages
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Datum der Anfrage
        /// </summary>
        public DateTime Datum { get; set; }



        /// <summary>
        /// Firmendaten
        /// </summary>
        public string Firma1 { get; set; }

        /// <summary>
        /// Firmendaten
        /// </summary>
        public string Firma2 { get; set; }

        /// <summary>
        /// Firmendaten
        /// </summary>
        public string Strasse { get; set; }

        /// <summary>
        /// Firmendaten
        /// </summary>
        public string Hausnummer { get; set; }

        /// <summary>
        /// Firmendaten
        /// </summary>
        public string StrasseZusatz { get; set; }

        /// <summary>
        /// Firmendaten
        /// </summary>
        public string PLZ { get; set; }

        /// <summary>
        /// Firmendaten
        /// </summary>
        public string Ort { get; set; }

        /// <summary>
        /// Firmendaten
        /// </summary>
        public string Land { get; set; }



        /// <summary>
        /// Name des Ansprechpartners
        /// </summary>
        public string AnsprechpartnerName { get; set; }

        /// <summary>
        /// Email des Ansprechpartners
        /// </summary>
        public string AnsprechpartnerEmail { get; set; }

        /// <summary>
        /// Telefon des Ansprechpartners
        /// </summary>
        public string AnsprechpartnerTelefon { get; set; }


        /// <summary>
        /// SystemID des anliegenden Systems
        /// </summary>
        public string Herkunftssystem { get; set; }
    }
}
