/*
 * Returns a Binding to the Localized property of a new LocalizedString, whose factory looks up the
 * resource text for Name through LocalizationResourceManager.
 */
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;

namespace de.brasavik.qualanor.aldaria.mobile.Views.Controls;

/// <summary>
/// {local:Translate Name=Key}: the Sprache text of Key, following a change of language.
/// </summary>
[ContentProperty(nameof(Name))]
[AcceptEmptyServiceProvider]
public class TranslateExtension : IMarkupExtension<BindingBase>
{
    public string Name { get; set; }

    /// <summary>
    /// The lambda reads Name each time it runs, not when the binding is created.
    /// </summary>
    public BindingBase ProvideValue(IServiceProvider serviceProvider)
        => new Binding(nameof(LocalizedString.Localized), source: new LocalizedString(() => LocalizationResourceManager.GetString(Name)));

    /// <summary>
    /// Forwards to the typed overload, so both interface paths return the same kind of Binding.
    /// </summary>
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
