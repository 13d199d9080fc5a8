/*
 * Keeps values in the platform Preferences store, writing objects as JSON and strings unchanged,
 * and removing the key on null. Reads parse the JSON back into the requested type or return the
 * raw string, falling back to the caller's default.
 */
namespace qualanor.aldariaMaui.Services
{
    using System.Text.Json;
    using qualanor.aldariaMaui.Services;

    public class PreferencesService : IPreferencesService
    {
        public void SaveProperty(string key, object value)
        {
            if (value != null)
            {
                Preferences.Set(key, JsonSerializer.Serialize(value));
            }
            else
            {
                Preferences.Remove(key);
            }
        }

        /// <summary>
        /// Stored raw rather than as JSON, so read it back with the string overload, because the
        /// generic reader would try to parse it as JSON.
        /// </summary>
        public void SaveProperty(string key, string value)
        {
            if (value != null)
            {
                Preferences.Set(key, value);
            }
            else
            {
                Preferences.Remove(key);
            }
        }

        public T? ReadProperty<T>(string key, T? defaultValue = default)
        {
            var storedString = Preferences.Get(key, null);

            try
            {
                if (storedString != null)
                {
                    var item = JsonSerializer.Deserialize<T>(storedString);
                    return item ?? defaultValue;
                }
                else
                {
                    return defaultValue;
                }
            }
            catch
            {
                // Malformed or mismatched JSON yields the default instead of throwing.
                return defaultValue;
            }
        }

        public string? ReadProperty(string key, string? defaultValue = null)
        {
            return Preferences.Get(key, defaultValue);
        }

    }
}
