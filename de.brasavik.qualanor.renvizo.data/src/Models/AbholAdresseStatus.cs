/*
 * Two-state status; Aktiv is 0, so default(AbholAdresseStatus) is Aktiv.
 */
namespace de.brasavik.qualanor.renvizo.data.Models
{
    public enum AbholAdresseStatus
    {
        Aktiv = 0,
        Inaktiv = 1,
    }
}
