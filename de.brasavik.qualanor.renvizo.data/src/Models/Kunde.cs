using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Informationen zu dem Kunden, die von QUALANOR verwaltet und zur Verfügung gestellt werden
    /// </summary>
    public class Kunde : VersionedEntityBase
    {
        /// <summary>
        /// Die Kundennummer ist die eindeutige Kundenidentifikationsnummer und als Schlüssel der Daten dient
        /// </summary>
        public string Kundennummer { get; set; }



        /// <summary>
        /// Konzernzugehörigkeit (gemäß vorgegebener Struktur)
        /// </summary>
        public string Konzern { get; set; }

        /// <summary>
        /// Gesellschaftszugehörigkeit (gemäß vorgegebener Struktur)
        /// </summary>
        public string Gesellschaft { get; set; }

        /// <summary>
        /// Firmen(namens)zeile1
        /// </summary>
        public String Firma { get; set; }

        /// <summary>
        /// Firmen(namens)zeile2
        /// </summary>
        public String Firma2 { get; set; }

        /// <summary>
        /// Interne Konzernverbringung wird berücksichtigt
        /// </summary>
        public bool InterneKonzernVerbringung { get; set; }



        /// <summary>
        /// Die ID der zu dieser Kundennummer zu beziehenden Adresse
        /// </summary>
        public Guid Adresse_ID { get; set; }

        /// <summary>
        /// Die Adresse, die zu diesem Kunden gehört
        /// </summary>
        public virtual Adresse Adresse { get; set; }



        /// <summary>
        /// Bedarfsplanungen für diesen Kunden
        /// </summary>
        public virtual ICollection<Bedarfsplanung> Bedarfsplanung { get; set; }

        /// <summary>
        /// Benutzerberechtigungen, die sich auf diesen Kunden beziehen
        /// </summary>
        public virtual ICollection<UserCredits> UserCredits { get; set; }

        /// <summary>
        /// Materialstammdaten
        /// </summary>
        public virtual ICollection<KundeMaterialStammdaten> KundeMaterialStammdaten { get; set; }

        /// <summary>
        /// Spulenlieferungen an diesen Kunden
        /// </summary>
        public virtual ICollection<Spulenlieferung> SpulenlieferungenAlsKunde { get; set; }


        /// <summary>
        /// Vorgegebene Lieferanschriften für diesen Kunden
        /// </summary>
        public virtual ICollection<Lieferanschrift> Lieferanschriften { get; set; }


        /// <summary>
        /// Vorgegebene Meldeanschriften für diesen Kunden
        /// </summary>
        public virtual ICollection<Meldeanschrift> MeldeanschriftenVersender { get; set; }


        /// <summary>
        /// Berechtigungen als Leistungsmpfänger für Streckengeschäfte
        /// </summary>
        public virtual ICollection<StreckengeschaeftBerechtigung> StreckengeschaeftBerechtigungAlsLeistungsempfaenger { get; set; }

        /// <summary>
        /// Berechtigungen als Auftraggeber für Streckengeschäfte
        /// </summary>
        public virtual ICollection<StreckengeschaeftBerechtigung> StreckengeschaeftBerechtigungAlsAuftraggeber { get; set; }


    }
}
