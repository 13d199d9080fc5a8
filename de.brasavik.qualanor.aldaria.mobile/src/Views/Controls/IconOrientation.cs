/*
 * Places an icon left, right or on top; Left is the default value, zero.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Views.Controls;

public enum IconOrientation
{
    Left,
    Right,
    Top
}
