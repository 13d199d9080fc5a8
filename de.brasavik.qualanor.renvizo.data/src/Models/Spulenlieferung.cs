using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Eine einzelne Spulenlieferung, die der Kunde in der Vergangenheit bereits erhalten hat.
    /// </summary>
    public class Spulenlieferung : VersionedEntityBase
    {
        /// <summary>
        /// Die Spulennummer der Spule, die Bestandteil der Lieferung war
        /// </summary>
        public string Spulennummer { get; set; }

        /// <summary>
        /// Die Spule, die mit dieser Lieferung versendet wurde
        /// </summary>
        public virtual Spule Spule { get; set; }

        /// <summary>
        /// Bewegungsnummer
        /// </summary>
        public string Bewegungsnummer { get; set; }


        /// <summary>
        /// Die Kundennummer des Kunden, der die Lieferung erhalten hat
        /// </summary>
        public string KundennummerKunde { get; set; }

        /// <summary>
        /// Der Kunde, der die Lieferung erhalten hat
        /// </summary>
        public virtual Kunde Kunde { get; set; }




        /// <summary>
        /// Die Kundennummer des Lieferanten, der die Lieferung versendet hat
        /// </summary>
        public string KundennummerLieferant { get; set; }

        /// <summary>
        /// Der Kunde, der die Lieferung versendet hat
        /// </summary>
        public virtual Kunde Lieferant { get; set; }


        /// <summary>
        /// Lieferscheinnummer (Versenderangabe im WA024-1)
        /// </summary>
        public string LieferscheinnummerKunde { get; set; }


        /// <summary>
        /// Kundenbestellzeichen des Versenders (Angabe im WA024-1)
        /// </summary>
        public string Kundenbestellzeichen { get; set; }


        /// <summary>
        /// Kunden-Materialartikelnr. des Wickelgutes (WA024-1)
        /// </summary>
        public string MaterialArtikelNrKunde { get; set; }


        /// <summary>
        /// Kunden-Materialbezeichnung (WA024-1)
        /// </summary>
        public string MaterialBezeichnungKunde{ get; set; }


        /// <summary>
        /// Lieferdatum
        /// </summary>
        public DateTime Lieferdatum { get; set; }


        /// <summary>
        /// (berechnet) Liegezeit
        /// </summary>
        /// Ist lediglich die Monatszahl in der die Spule hätte zurückgegeben werden sollen
        public int LiegezeitInMonaten { get; set; }


        /// <summary>
        /// Der Status als String
        /// </summary>
        public string StatusString 
        {
            // String mirror of Status for storage. The enum is not nullable, so it always yields a
            // member name.
            get
            {
                return Status.ToString();
            }
            set
            {
                // Parsing ignores case. Null or an unknown name throws, so the stored text must
                // match a SpulenlieferungStatus member.
                Status = (SpulenlieferungStatus)Enum.Parse(typeof(SpulenlieferungStatus), value, true);
            }
        }

        /// <summary>
        /// (Zugriff über die StatusString-Property) Der Status der Spulenlieferung
        /// </summary>
        public SpulenlieferungStatus Status { get; set; }


        /// <summary>
        /// (berechnet!) Mietmonate. Liegezeit der Spule bei Lieferung inkl. Puffermonaten (bei bereits gemeldeten Spulen)
        /// </summary>
        public int? Mietmonate { get; set; }


        /// <summary>
        /// (berechnet) Beginn der Kurzfristigkeit, wenn Spule zu diesem Zeitpunkt nicht gemeldet wird
        /// </summary>
        public DateTime BeginnKurzVorAblaufLeihzeit { get; set; }


        /// <summary>
        /// (berechnet) Zeitpunkt, ab den Mietzins verlangt wird, wenn Spule zu diesem Zeitpunkt nicht gemeldet wird
        /// </summary>
        public DateTime BeginnMietzeit { get; set; }


        /// <summary>
        /// (berechnet) Mietzins
        /// </summary>
        public decimal Mietzins { get; set; }


        /// <summary>
        /// Letzte Freimeldung für diese Spule
        /// </summary>
        public DateTime? Freimeldungsdatum { get; set; }

        /// <summary>
        /// Letzte Weitermeldungsmeldung
        /// </summary>
        public DateTime? Weitermeldungsdatum { get; set; }


        /// <summary>
        /// Zeitpunkt der letzten vermerkten Leistungserbringung (Rückgabe) der Spule
        /// </summary>
        public DateTime? Leistungsdatum { get; set; }


        /// <summary>
        /// Entlastungsdatum
        /// </summary>
        public DateTime? Entlastungsdatum { get; set; }



        // ###################################################
        // Letzte bekannte Daten aus Versender-/Lieferanschrift
        // ###################################################
        /// <summary>
        /// Freitext Zeile 1 der Lieferanschrift
        /// </summary>
        public string LieferanschriftZeile1 { get; set; }

        /// <summary>
        /// Freitext Zeile 2 der Lieferanschrift
        /// </summary>
        public string LieferanschriftZeile2 { get; set; }

        /// <summary>
        /// Freitext Zeile 3 der Lieferanschrift
        /// </summary>
        public string LieferanschriftZeile3 { get; set; }


        /// <summary>
        /// ID der Adresse, die dem Versand aller Spulen dieser Lieferung zu Grunde lag
        /// </summary>
        public Guid? LieferanschriftAdresse_ID { get; set; }

        /// <summary>
        /// Adresse, die dem Versand aller Spulen dieser Lieferung zu Grunde lag
        /// </summary>
        public virtual Adresse LieferanschriftAdresse { get; set; }


        // ########################################
        // ### Material des Wickelgutes laut WA ###
        // ########################################
        /// <summary>
        /// Wickelgutnummer
        /// </summary>
        public string Wickelgut { get; set; }

        /// <summary>
        /// Wickelgut-Bezeichnung Zeile 1
        /// </summary>
        public string WickelgutBezeichnung1 { get; set; }

        /// <summary>
        /// Wickelgut-Bezeichnung Zeile 2
        /// </summary>
        public string WickelgutBezeichnung2 { get; set; }

        /// <summary>
        /// Wickelgutmenge
        /// </summary>
        public decimal? Menge { get; set; }

        /// <summary>
        /// Wickelgutmengeneinheit
        /// </summary>
        public string Einheit { get; set; }

        /// <summary>
        /// Restlaenge
        /// </summary>
        public decimal? Restlaenge { get; set; }



        /// <summary>
        /// ID des letzten gültigen Spulenstandortes
        /// </summary>
        public Guid? AktuellerSpulenstandort_ID { get; set; }

        /// <summary>
        /// Der letzte gültige Spulenstandort
        /// </summary>
        public virtual SpulenlieferungStandort AktuellerSpulenstandort { get; set; }


        /// <summary>
        /// Projekte, in denen die Spule verbaut und/oder zur Verbauung bestimmt ist
        /// </summary>
        public virtual ICollection<ProjektSpule> ProjektSpulen { get; set; }

        /// <summary>
        /// Materialverbrauchsjournal
        /// </summary>
        public virtual ICollection<MaterialverbrauchJournal> MaterialverbrauchJournal { get; set; }


        /// <summary>
        /// Möglicherweise mehrere verschiedene Standorte, wenn der Standort geändert wurde
        /// </summary>
        public virtual ICollection<SpulenlieferungStandort> SpulenlieferungStandorte { get; set; }

    }
}
