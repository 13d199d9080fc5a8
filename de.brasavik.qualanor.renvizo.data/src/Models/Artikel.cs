using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Ein QUALANOR Artikel (zB: HAWE-Wickelgut / HF-Artikel / etc..)
    /// </summary>
    public class Artikel : VersionedEntityBase
    {
        /// <summary>
        /// Die ILN des Artikels GLN_Wickelgut[x]
        /// </summary>
        public String ILN { get; set; }

        /// <summary>
        /// QUALANOR Typenbezeichnung des Artikels (eg: HSKLK usw...)
        /// </summary>
        public String QUALANORType { get; set; }

        /// <summary>
        /// Prüfziffer. (Wenn der Artikel im Spulenlieferungsxml gefunden wird. Da die GLNs leer sind widerum nicht gefunden wird, wird die Prüfziffer auf dem Artikel dazu verwendet den QUALANORType herauszufinden. !Eindeutig!)
        /// </summary>
        public int? Pruefziffer { get; set; }

        /// <summary>
        /// Typ der Wickelhilfe HK (Hammerkopf), HF (Holzflansch) usw..
        /// </summary>
        public String Typ { get; set; }
        
        /// <summary>
        /// Flanschdurchmesser des Artikels
        /// </summary>
        public int FlanschDurchmesser { get; set; }

        /// <summary>
        /// Einheit als String
        /// </summary>
        public string EinheitString
        {
            // String mirror of Einheit for storage. It always yields a member name because the
            // enum is not nullable.
            get
            {
                return Einheit.ToString();
            }
            set
            {
                // Parsing ignores case. Null or a name that is not an ArtikelEinheit member
                // throws, so a bad column value fails the load.
                Einheit = (ArtikelEinheit)Enum.Parse(typeof(ArtikelEinheit), value, true);
            }
        }
        
        /// <summary>
        /// Einheit des Artikels
        /// </summary>
        public ArtikelEinheit Einheit { get; set; }

        /// <summary>
        /// Artikelbezeichnung
        /// </summary>
        public String Bezeichnung { get; set; }
        
        /// <summary>
        /// Numerische Verfolgung
        /// Zeigt an ob Artikel einzeln verortbar ist (je einzelne
        /// Wickelhilfe) oder ob nur nach einer entsprechenden
        /// Menge verfolgt wird (Kleinmaterial beispielsweise).
        /// </summary>
        public bool NumerischeVerfolgung { get; set; }
        
        /// <summary>
        /// Gebindegröße
        /// </summary>
        public int Gebindegroesse { get; set; }
        
        /// <summary>
        /// Die URL für das deutsche Datenblatt
        /// </summary>
        public string DatenblattUrlDE { get; set; }

        /// <summary>
        /// Die URL für das englische Datenblatt
        /// </summary>
        public string DatenblattUrlEN { get; set; }
    }
}
