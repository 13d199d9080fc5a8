using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// One line item of an order; Bestellung_ID must match the parent order's ID.
    /// </summary>
    public class RALRANOR_BestellungPosition : VersionedEntityBase
    {
        public Guid ID { get; set; }

        public Guid Bestellung_ID { get; set; }
        public virtual RALRANOR_Bestellung Bestellung { get; set; }

        /// <summary>
        /// Index and Prioritaet carry no uniqueness or range rule here, so duplicates are accepted.
        /// </summary>
        public int Index { get; set; }

        public int Prioritaet { get; set; }

        public string QUALANORType { get; set; }

        public int Menge { get; set; }

        public bool Lieferfreigabe { get; set; }

        public bool Vereinbarungsabweichung { get; set; }
    }

    /// <summary>
    /// Order as reported to the tracking service; optimistic concurrency comes through the
    /// RowVersion of the base contract.
    /// </summary>
    public class RALRANOR_Bestellung : VersionedEntityBase
    {
        /// <summary>
        /// Die ID der Bestellung
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Eindeutige Bestellnummer (Externe Nummer)
        /// </summary>
        public int? Bestellnummer { get; set; }

        /// <summary>
        /// Das Datum an dem die Bestellung getätigt wurde
        /// </summary>
        public DateTime Bestelldatum { get; set; }

        /// <summary>
        /// Die QUALANOR-Kundennummer über die beauftragt wird.
        /// </summary>
        public string Kundennummer { get; set; }

        /// <summary>
        /// Die ID des zugehörigen Ansprechpartners.
        /// </summary>
        public Guid Ansprechpartner_ID { get; set; }
        /// <summary>
        /// Ansprechpartner_ID is a non-nullable Guid, so every order needs a contact record;
        /// Guid.Empty does not mean "none".
        /// </summary>
        public virtual RALRANOR_BestellungAnsprechpartner Ansprechpartner { get; set; }

        /// <summary>
        /// Die E-Mailadresse auf die eine AB gesendet werden soll
        /// </summary>
        public string EmailAuftragsbestaetigung { get; set; }

        /// <summary>
        /// Die E-Mailadresse auf die eine AB-Kopie gesendet werden soll
        /// </summary>
        public string EmailAuftragsbestaetigungKopie { get; set; }

        /// <summary>
        /// Die Art der Bestellung
        /// </summary>
        public RALRANOR_BestellungBestellart Bestellart { get; set; }

        /// <summary>
        /// String mirror of Bestellart; values must be spelled as member names, case ignored, or
        /// parsing throws.
        /// </summary>
        public string BestellartString
        {
            get
            {
                return Bestellart.ToString();
            }
            set
            {
                Bestellart = (RALRANOR_BestellungBestellart)Enum.Parse(typeof(RALRANOR_BestellungBestellart), value, true);
            }
        }

        /// <summary>
        /// Die ID der zugehörigen Lieferanschrift.
        /// </summary>
        public Guid Lieferanschrift_ID { get; set; }
        /// <summary>
        /// Lieferanschrift_ID is likewise required and non-nullable.
        /// </summary>
        public virtual RALRANOR_BestellungLieferanschrift Lieferanschrift { get; set; }

        /// <summary>
        /// Der Name des Ansprechpartners vor Ort
        /// </summary>
        public string AnsprechpartnerName { get; set; }

        /// <summary>
        /// Die Telefonnummer des Ansprechpartners vor Ort
        /// </summary>
        public string AnsprechpartnerTelefon { get; set; }

        /// <summary>
        /// Das Startdatum des möglichen Ablieferungszeitraums
        /// </summary>
        public DateTime LieferdatumVon { get; set; }

        /// <summary>
        /// Das Endatum des möglichen Ablieferungszeitraums
        /// </summary>
        public DateTime LieferdatumBis { get; set; }

        /// <summary>
        /// Die Zeit am Montag bis Donnerstag wann erstmäglich geliefert werden kann.
        /// </summary>
        public DateTime LieferzeitMontagBisDonnerstagVon { get; set; }

        /// <summary>
        /// Die Zeit am Montag bis Donnerstag wann spätmäglich geliefert werden kann.
        /// </summary>
        public DateTime LieferzeitMontagBisDonnerstagBis { get; set; }

        /// <summary>
        /// Die Zeit am am Freitag wann erstmäglich geliefert werden kann.
        /// </summary>
        public DateTime LieferzeitFreitagVon { get; set; }

        /// <summary>
        /// Die Zeit am am Freitag wann spätmäglich geliefert werden kann.
        /// </summary>
        public DateTime LieferzeitFreitagBis { get; set; }

        /// <summary>
        /// Das Bestellzeichen des Auftraggebers (= Kundenbestellnummer)
        /// </summary>
        public string Kundenbestellzeichen { get; set; }

        /// <summary>
        /// Bemerkungen zur Bestellung
        /// </summary>
        public string Bemerkung { get; set; }

        /// <summary>
        /// Angabe ob der LKW gut ausgelastet werden kann.
        /// </summary>
        public bool LKWAuslasten { get; set; }

        /// <summary>
        /// Die Empfängerkundennummer beim Streckengeschäft - Feld ist Leer wenn es kein Streckengeschäft ist.
        /// </summary>
        public string StreckengeschaeftEmpfaengerKundennummer { get; set; }

        /// <summary>
        /// Sind beim Streckengeschäft die Lieferkosten vom Besteller zu übernehmen? 0= True - Feld ist Leer wenn es kein Streckengeschäft ist.
        /// </summary>
        public bool? StreckengeschaeftKostenuebernahmeAuftraggeber { get; set; }

        /// <summary>
        /// Bezeichnung des Systems das die Bestellung angelegt hat.
        /// </summary>
        public string Herkunftssystem { get; set; }

        /// <summary>
        /// Die Positionen der Bestellung
        /// </summary>
        public virtual ICollection<RALRANOR_BestellungPosition> Positionen { get; set; }
    }
}
