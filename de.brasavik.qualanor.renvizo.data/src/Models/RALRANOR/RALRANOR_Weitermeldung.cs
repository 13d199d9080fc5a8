using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Handover report sent on to another party. It carries free-text copies of the ordering party,
    /// the recipient and the delivery address rather than links to Kunde or Adresse.
    /// AuftraggeberKundennummer may hold a customer number or a three-character code, so it is a
    /// string and has no foreign key. Each address part appears twice: as an ISO country ID and as
    /// a country name. The positions list the individual drums or wound goods.
    /// </summary>
    public class RALRANOR_Weitermeldung : VersionedEntityBase
    {
        /// <summary>
        /// Id der WInternen Daten
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Erstellzeitpunkt
        /// </summary>
        public DateTime Erstelldatum { get; set; }

        /// <summary>
        /// Vorname des Erstellers
        /// </summary>
        public string ErstellUserVorname { get; set; }

        /// <summary>
        /// Nachname des Erstellers
        /// </summary>
        public string ErstellUserNachname { get; set; }

        /// <summary>
        /// Email des Erstellers
        /// </summary>
        public string ErstellUserEmail { get; set; }





        /// <summary>
        /// Der Kunde, auf dessen Auftrag hin die Weitermeldung erfolgt.
        /// Kann eine KundenNR sein. Es besteht aber auch die Möglichkeit, 
        /// hier eine dreistellige alphanumerische Zeichenkette zu speichern
        /// um mit einem anderen System zu kommunizieren
        /// </summary>
        public string AuftraggeberKundennummer { get; set; }
        
        /// <summary>
        /// Email des Auftraggebers
        /// </summary>
        public string AuftraggeberEmail { get; set; }



        /// <summary>
        /// Name des Auftraggebers
        /// </summary>
        public string AuftraggeberName { get; set; }


        /// <summary>
        /// Strasse des Auftraggebers
        /// </summary>
        public string AuftraggeberStrasse { get; set; }


        /// <summary>
        /// Hausnummer des Auftraggebers
        /// </summary>
        public string AuftraggeberHausnummer { get; set; }

        /// <summary>
        /// Land des Auftraggebers (ISO)
        /// </summary>
        public string AuftraggeberLand_ID { get; set; }

        /// <summary>
        /// Land des Auftraggebers
        /// </summary>
        public string AuftraggeberLand { get; set; }

        /// <summary>
        /// PLZ des Auftraggebers
        /// </summary>
        public string AuftraggeberPLZ { get; set; }

        /// <summary>
        /// Ort des Auftraggebers
        /// </summary>
        public string AuftraggeberOrt { get; set; }



        /// <summary>
        /// Kundennummer des Empfängers der Leistung
        /// </summary>
        public string LeistungsempfaengerKundennummer { get; set; }



        /// <summary>
        /// Name des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerName { get; set; }

        /// <summary>
        /// Namenszusatz des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerNameZusatz { get; set; }

        /// <summary>
        /// Strasse des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerStrasse { get; set; }

        /// <summary>
        /// Hausnummer des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerHausnummer { get; set; }

        /// <summary>
        /// Strassenzusatz des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerStrassenzusatz { get; set; }

        /// <summary>
        /// Land (ISO) des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerLand_ID { get; set; }

        /// <summary>
        /// Land des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerLand { get; set; }

        /// <summary>
        /// PLZ des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerPLZ { get; set; }

        /// <summary>
        /// Ort des Leistungsempfängers
        /// </summary>
        public string LeistungsempfaengerOrt { get; set; }



        /// <summary>
        /// Lieferdatum (Datum der Leistungserbringung)
        /// </summary>
        public DateTime Lieferdatum { get; set; }



        /// <summary>
        /// Lieferscheinnummer des Auftraggebers
        /// </summary>
        public string Lieferscheinnummer { get; set; }



        /// <summary>
        /// Bestellzeichen des Auftraggebers
        /// </summary>
        public string Kundenbestellzeichen { get; set; }



        /// <summary>
        /// Bestellnummer des Auftraggebers
        /// </summary>
        public string Kundenbestellnummer { get; set; }



        /// <summary>
        /// Abweichender Name aus der Lieferanschrift
        /// </summary>
        public string LieferanschriftName { get; set; }

        /// <summary>
        /// Zusatz beim Namen der Lieferanschrift
        /// </summary>
        public string LieferanschriftNameZusatz { get; set; }



        /// <summary>
        /// Strasse (abweichend) in Lieferanschrift
        /// </summary>
        public string LieferanschriftStrasse { get; set; }

        /// <summary>
        /// Hausnummer (abweichend) in Lieferanschrift
        /// </summary>
        public string LieferanschriftHausnummer { get; set; }

        /// <summary>
        /// Strassenzusatz (abweichend) in Lieferanschrift
        /// </summary>
        public string LieferanschriftStrasseZusatz { get; set; }

        /// <summary>
        /// Land (ISO) in Lieferanschrift
        /// </summary>
        public string LieferanschriftLand_ID { get; set; }

        /// <summary>
        /// Land (abweichend) in Lieferanschrift
        /// </summary>
        public string LieferanschriftLand { get; set; }

        /// <summary>
        /// PZL (abweichend) in Lieferanschrift
        /// </summary>
        public string LieferanschriftPLZ { get; set; }

        /// <summary>
        /// Ort (abweichend) in Lieferanschrift
        /// </summary>
        public string LieferanschriftOrt { get; set; }

        

        /// <summary>
        /// Weitermeldungspositionen (einzelne Spulen / Wickelgüter)
        /// </summary>
        public virtual ICollection<RALRANOR_WeitermeldungPosition> Positionen { get; set; }

    }
}
