/*
 * Identifies one of two pages; Projekte is the default value, zero.
 */
namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

public enum PageEnum
{
    Projekte,
    Freimeldung
}
