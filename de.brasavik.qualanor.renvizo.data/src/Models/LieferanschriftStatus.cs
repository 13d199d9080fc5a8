/*
 * Laid out like AbholAdresseStatus: Aktiv is 0 and the default, Inaktiv is 1.
 */
namespace de.brasavik.qualanor.renvizo.data.Models
{
    public enum LieferanschriftStatus
    {
        Aktiv = 0,
        Inaktiv = 1,
    }
}
