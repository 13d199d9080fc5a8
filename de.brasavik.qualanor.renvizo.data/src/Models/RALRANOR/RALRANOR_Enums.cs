using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models.RALRANOR
{
    /// <summary>
    /// Lifecycle of an outbound message: new, in progress, failed and eligible again, or completed.
    /// </summary>
    public enum RALRANOR_OutboundTransactionStatus
    {
        /// <summary>
        /// Neu angelegt
        /// </summary>
        Neu = 0,

        /// <summary>
        /// Der Vorgang wird gerade geprüft
        /// </summary>
        Aktiv = 1,

        /// <summary>
        /// Im letzten Durchgang waren einige Fehler aufgetreten
        /// </summary>
        Fehler = 2,

        /// <summary>
        /// Der Vorgang wurde erfolgreich abgeschlossen
        /// </summary>
        Abgeschlossen = 3
    }

    /// <summary>
    /// Stored by name through ServiceString, so this name must stay stable.
    /// </summary>
    public enum RALRANOR_OutboundTransactionService
    {
        SpulenTrackingServiceExtd = 0
    }

    /// <summary>
    /// Stored by name through VorgangString; renaming a member makes existing rows fail to parse.
    /// </summary>
    public enum RALRANOR_OutboundTransactionVorgang
    {
        /// <summary>
        /// Freimeldung wird an ein TrackingSystem gemeldet
        /// </summary>
        MeldeFreimeldung = 0,

        /// <summary>
        /// Die Freimeldequittung wird an SpulenTrackingService gesendet
        /// </summary>
        VersendeFreimeldequittung = 1,

        /// <summary>
        /// Die Bestellung wird an den RALRANOR gemeldet
        /// </summary>
        MeldeBestellung = 2,

        /// <summary>
        /// Die Bedarfsplanung wird an den RALRANOR gemeldet
        /// </summary>
        MeldeBedarfsplanung = 3,

        /// <summary>
        /// Die Nachricht über die gesuchte Kundennummer wird an den RALRANOR gemeldet
        /// </summary>
        MeldeKundennummersuche = 4,

        MeldeWeitermeldung = 5
    }

    /// <summary>
    /// Same members and numbers as BestellungBestellart, but a distinct type, so a cast is needed
    /// between them.
    /// </summary>
    public enum RALRANOR_BestellungBestellart
    {
        Miete = 0,
        Kauf = 1,
    }
}
