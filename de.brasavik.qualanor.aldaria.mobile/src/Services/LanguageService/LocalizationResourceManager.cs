using System.Collections;
using System.Globalization;

namespace de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;

/// <summary>
/// Reads the texts of Sprache in the chosen language and tells the LocalizedStrings when it changes.
/// </summary>
public static class LocalizationResourceManager
{
    private static readonly WeakEventManager cultureChangedEventManager = new();

    /// <summary>
    /// Handlers are held weakly, so a LocalizedString that nothing shows any more can be collected.
    /// </summary>
    public static event EventHandler CultureChanged
    {
        add => cultureChangedEventManager.AddEventHandler(value, nameof(CultureChanged));
        remove => cultureChangedEventManager.RemoveEventHandler(value, nameof(CultureChanged));
    }

    /// <summary>
    /// Setting it changes every text of the app at once.
    /// </summary>
    public static CultureInfo CurrentCulture
    {
        get => Sprache.Culture ?? CultureInfo.CurrentUICulture;
        set
        {
            Sprache.Culture = value;
            cultureChangedEventManager.HandleEvent(null, EventArgs.Empty, nameof(CultureChanged));
        }
    }

    public static string GetString(string key) => Sprache.ResourceManager.GetString(key, Sprache.Culture) ?? key;

    /// <summary>
    /// Returns the text in the current language. Without a name the key is looked up by the text itself.
    /// </summary>
    public static string GetStringName(string text, string name = null)
    {
        var key = name?.Replace("Sprache.", "") ?? FindKey(text);
        return key == null ? text : GetString(key);
    }

    private static string FindKey(string text)
    {
        foreach (var culture in new[] { CultureInfo.InvariantCulture, new CultureInfo("en") })
        {
            var set = Sprache.ResourceManager.GetResourceSet(culture, true, true);
            foreach (DictionaryEntry entry in set!)
            {
                if (Equals(entry.Value, text))
                    return (string)entry.Key;
            }
        }
        return null;
    }
}
