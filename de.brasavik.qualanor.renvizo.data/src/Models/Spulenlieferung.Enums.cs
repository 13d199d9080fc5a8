/*
 * Enums for the recording system and the spool status; ImportApi and AblaufMietzeit are 0, the
 * defaults.
 */
namespace de.brasavik.qualanor.renvizo.data.Models
{
    public enum SpulenlieferungStandortErfassendesSystem
    {
        ImportApi = 0,
        renviZoPortal = 1,
        aldaRia = 2,
        renviZoApi = 3,
        TrackingApi = 4
    }

    /// <summary>
    /// Status der Spule.
    /// </summary>
    public enum SpulenlieferungStatus
    {
        /// <summary>
        /// Being 0, an unset status reads as AblaufMietzeit rather than Mietzeit.
        /// </summary>
        AblaufMietzeit = 0,
        Mietzeit = 1,
        Leihzeit = 2,
    }
}
