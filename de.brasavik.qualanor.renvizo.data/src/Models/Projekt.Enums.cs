/*
 * Salutation and status enums; Herr and Aktiv, both 0, are the defaults.
 */
namespace de.brasavik.qualanor.renvizo.data.Models
{
    public enum ProjektProjektLeiterAnrede
    {
        Herr = 0,
        Frau = 1,
    }

    public enum ProjektStatus
    {
        Aktiv = 0,
        Inaktiv = 1,
    }
}
