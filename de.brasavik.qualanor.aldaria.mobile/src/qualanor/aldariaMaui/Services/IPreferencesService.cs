/*
 * Declares key-based reading and saving of preferences; each read takes a fallback value, which is
 * null for strings and default(T) for the generic read.
 */
namespace qualanor.aldariaMaui.Services;

public interface IPreferencesService
{
    string ReadProperty(string key, string defaultValue = null);
    T ReadProperty<T>(string key, T defaultValue = default(T));
    /// <summary>
    /// A string argument binds to the string overload below rather than to this object one.
    /// </summary>
    void SaveProperty(string key, object value);
    void SaveProperty(string key, string value);
}
