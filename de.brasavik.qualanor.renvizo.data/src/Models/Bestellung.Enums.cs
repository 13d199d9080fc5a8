/*
 * Order kind and status enums; Miete and Offen are 0, so they are the defaults.
 */
namespace de.brasavik.qualanor.renvizo.data.Models
{
    public enum BestellungBestellart
    {
        Miete = 0,
        Kauf = 1,
    }

    public enum BestellungBestellstatus
    {
        Offen = 0,
        Abgeschlossen = 1,
        Teillieferung = 2,
    }

    /// <summary>
    /// Same names and numbers as BestellungBestellstatus, but a distinct type that needs a cast to
    /// convert.
    /// </summary>
    public enum BestellungBestellpositionStatus
    {
        Offen = 0,
        Abgeschlossen = 1,
        Teillieferung = 2,
    }
}
