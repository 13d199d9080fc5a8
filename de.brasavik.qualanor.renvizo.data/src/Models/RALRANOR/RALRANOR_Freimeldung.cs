using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Drum release report. Freimelder and Abholdaten are required links, while Kundendaten is
    /// optional. Freimeldenummer stays null until the report is completed.
    /// </summary>
    public class RALRANOR_Freimeldung : VersionedEntityBase
    {
        /// <summary>
        /// Id der WInternen Daten
        /// </summary>
        public Guid ID { get; set; }


        /// <summary>
        /// Freimeldedatum
        /// </summary>
        public DateTime Freimeldedatum { get; set; }


        /// <summary>
        /// FreimeldungsNR (wird bei Abschluss eingefügt)
        /// </summary>
        public Int32? Freimeldenummer { get; set; }


        /// <summary>
        /// Die Kundennummer des Freimelders
        /// </summary>
        public string Kundennummer { get; set; }

        /// <summary>
        /// Der Kunde, der die Freimeldung erstellt hat
        /// </summary>
        public virtual Kunde Kunde { get; set; }


        /// <summary>
        /// Die ID der Anwenderdaten, die im Kundennummerverzeichnis gefunden wurden
        /// </summary>
        public Guid Freimelder_ID { get; set; }

        /// <summary>
        /// Der Freimelder, der im Kundennummerverzeichnis gefunden wurde
        /// </summary>
        public virtual RALRANOR_FreimeldungFreimelder Freimelder { get; set; }



        /// <summary>
        /// Die ID abweichender Kundendaten, für die Entlastung
        /// </summary>
        public Guid? Kundendaten_ID { get; set; }

        /// <summary>
        /// Abweichende Kundendaten, für die Entlastung
        /// </summary>
        public virtual RALRANOR_FreimeldungKundendaten Kundendaten { get; set; }



        /// <summary>
        /// Die ID der Abholdaten
        /// </summary>
        public Guid Abholdaten_ID { get; set; }

        /// <summary>
        /// Die Abholdaten
        /// </summary>
        public virtual RALRANOR_FreimeldungAbholdaten Abholdaten { get; set; }


        /// <summary>
        /// Der Code des Herkunftssystems, KK, SPULsys, HH usw.
        /// </summary>
        public string Herkunftssystem { get; set; }




        /// <summary>
        /// Freimeldungspositionen (einzelne Spulen / Wickelgüter)
        /// </summary>
        public virtual ICollection<RALRANOR_FreimeldungPosition> Positionen { get; set; }




        /// <summary>
        /// Die Sprache als String
        /// </summary>
        public string SpracheString
        {
            get
            {
                // String mirror of Sprache for storage. It yields "Deutsch" or "Englisch".
                return Sprache.ToString();
            }
            set
            {
                // Parsing ignores case. Null or any name other than Deutsch or Englisch throws.
                Sprache = (FreimeldungSprache)Enum.Parse(typeof(FreimeldungSprache), value, true);
            }
        }

        /// <summary>
        /// Die Sprache des Kunden, für die diese Meldung gilt
        /// </summary>
        public FreimeldungSprache Sprache { get; set; }


        /// <summary>
        /// Sprache der Freimeldung
        /// </summary>
        public enum FreimeldungSprache
        {
            /// <summary>
            /// Deutsch
            /// </summary>
            Deutsch = 0,

            /// <summary>
            /// Englisch
            /// </summary>
            Englisch = 1
        }


    }
}
