using CommunityToolkit.Mvvm.ComponentModel;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;

namespace de.brasavik.qualanor.aldaria.mobile.Utilities;

/// <summary>
/// A text that is read again from its delegate whenever the language changes; bound as Localized.
/// </summary>
public class LocalizedString : ObservableObject
{
    private readonly Func<string> generator;

    public LocalizedString(Func<string> generator)
    {
        this.generator = generator;
        LocalizationResourceManager.CultureChanged += OnCultureChanged;
    }

    public string Localized => generator();

    /// <summary>
    /// text is the value of a Sprache property; name ("Sprache.Key" or "Key") finds it again in another language.
    /// </summary>
    public static LocalizedString Set(string text, string name = null)
        => new(() => LocalizationResourceManager.GetStringName(text, name));

    private void OnCultureChanged(object sender, EventArgs e) => OnPropertyChanged(nameof(Localized));
}
