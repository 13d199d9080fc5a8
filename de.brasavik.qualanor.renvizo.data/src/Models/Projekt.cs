using System;
using System.Collections.Generic;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Einzelnes Projekt beim kunden
    /// </summary>
    public class Projekt : VersionedEntityBase
    {
        /// <summary>
        /// ID des Projektes
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Projektnummer (intern)
        /// </summary>
        public string Projektnummer
        {
            // Internal project number, kept apart from the Guid key ID.
            get; set;
        }

        /// <summary>
        /// Bezeichnung des Projektes
        /// </summary>
        public string Bezeichnung
        {
            get; set;
        }



        /// <summary>
        /// ID des Kunden, dem das Projekt zugehörig ist
        /// </summary>
        public string Kundennummer { get; set; }

        /// <summary>
        /// Kunde, dem das Projekt zugehörig ist
        /// </summary>
        public virtual Kunde Kunde { get; set; }

        /// <summary>
        /// Beschreibung des Projektes
        /// </summary>
        public string Beschreibung
        {
            get; set;
        }



        /// <summary>
        /// Projektleiteranrede Zugriff StringValue
        /// </summary>
        public string ProjektleiterAnredeString
        {
            // Returns null when no salutation is set, so the stored column stays null rather than
            // holding an empty string.
            get
            {
                return ProjektleiterAnrede?.ToString();
            }
            set
            {
                // Null clears the salutation. Any other text is parsed ignoring case, so "herr"
                // and "HERR" map to the same value, and an unknown name throws ArgumentException.
                if (value == null)
                {
                    ProjektleiterAnrede = null;
                }
                else
                {
                    ProjektleiterAnrede = (ProjektProjektLeiterAnrede)Enum.Parse(typeof(ProjektProjektLeiterAnrede), value, true);
                }
            }
        }

        /// <summary>
        /// Anrede des Projektleiters
        /// </summary>
        public ProjektProjektLeiterAnrede? ProjektleiterAnrede
        {
            get; set;
        }

        /// <summary>
        /// Vorname des Projektleiters
        /// </summary>
        public string ProjektleiterVorname
        {
            get; set;
        }

        /// <summary>
        /// Nachname des Projektleiters
        /// </summary>
        public string ProjektleiterNachname
        {
            get; set;
        }

        /// <summary>
        /// Telefon des Projekteleiters
        /// </summary>
        public string ProjektleiterTelefon
        {
            get; set;
        }

        /// <summary>
        /// EMail des Projektleiters
        /// </summary>
        public string ProjektleiterEmail
        {
            get; set;
        }

        /// <summary>
        /// Erstelldatum
        /// </summary>
        public DateTime Erstelldatum
        {
            get; set;
        }


        /// <summary>
        /// Name des Users (Username), der das Projektobjekt erstellt hat
        /// </summary>
        public string ErstelltVon
        {
            get; set;
        }

        /// <summary>
        /// Status-String
        /// </summary>
        public string StatusString
        {
            // String mirror of Status for storage. Unlike the salutation, Status is not nullable,
            // so it always yields a name.
            get
            {
                return Status.ToString();
            }
            set
            {
                // Parsing ignores case. A null value throws ArgumentNullException and an unknown
                // name throws ArgumentException, so the text must match a ProjektStatus member.
                Status = (ProjektStatus)Enum.Parse(typeof(ProjektStatus), value, true);
            }
        }

        /// <summary>
        /// Status des Projektes
        /// </summary>
        public ProjektStatus Status
        {
            get; set;
        }


        /// <summary>
        /// Beginn des Projektes
        /// </summary>
        public DateTime? ProjektlaufzeitVon
        {
            // Start and end of the project are both optional. Nothing here checks that the start
            // lies before the end.
            get; set;
        }

        /// <summary>
        /// Ende des Projektes
        /// </summary>
        public DateTime? ProjektlaufzeitBis
        {
            get; set;
        }


        /// <summary>
        /// Notitzen / sonstige Informationen
        /// </summary>
        public string Notizen
        {
            get; set;
        }




        /// <summary>
        /// Spulen die in diesem Projekt bisher verarbeitet oder zur Verarbeitung bestimmt sind
        /// </summary>
        public virtual ICollection<ProjektSpule> ProjektSpulen { get; set; }


        /// <summary>
        /// Geografische Eingrenzungen die Spulen dem Projekt zuordnen
        /// </summary>
        public virtual ICollection<ProjektGeoRadius> ProjektGeoRadien { get; set; }


        /// <summary>
        /// Materialverbrauchsjournaleinträge, die diesem Projekt zugeordnet sind
        /// </summary>
        public virtual ICollection<MaterialverbrauchJournal> MaterialverbrauchJournal { get; set; }

    }
}
