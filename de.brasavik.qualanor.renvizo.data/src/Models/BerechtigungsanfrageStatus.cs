/*
 * Bearbeitet is 0 and therefore the default value; Offen is 1.
 */
namespace de.brasavik.qualanor.renvizo.data.Models
{
    public enum BerechtigungsanfrageStatus
    {
        Bearbeitet = 0,
        Offen = 1,
    }
}
