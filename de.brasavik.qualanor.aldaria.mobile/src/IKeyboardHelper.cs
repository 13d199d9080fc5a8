/*
 * Declares one operation that hides the on-screen keyboard.
 */
namespace de.brasavik.qualanor.aldaria.mobile;

public interface IKeyboardHelper
{
    void HideKeyboard();
}
