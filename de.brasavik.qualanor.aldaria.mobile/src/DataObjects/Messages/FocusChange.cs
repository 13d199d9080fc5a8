/*
 * Names two input focus transitions: gaining focus and losing it.
 */
namespace de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;

public enum FocusChange
{
    Focus,
    Unfocus
}
