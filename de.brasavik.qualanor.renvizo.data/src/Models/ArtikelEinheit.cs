/*
 * Unit choice where cm is 0, so an unset value reads as cm.
 */
namespace de.brasavik.qualanor.renvizo.data.Models
{
    public enum ArtikelEinheit
    {
        cm = 0,
        mm = 1,
    }
}
