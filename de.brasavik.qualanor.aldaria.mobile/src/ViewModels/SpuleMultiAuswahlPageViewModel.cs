/*
 * Shows the choice between typing a drum number and adding plastic drums without a number. The
 * "page" value arriving by query is forwarded only on the typed-number path. The plastic path
 * opens its page without it, and that page adds only to the Freimeldung list.
 */
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// Choice between a drum number typed in and plastic drums without a number; the page it serves comes as "page".
/// </summary>
public partial class SpuleMultiAuswahlPageViewModel : ViewModelBase, IQueryAttributable
{
    /// <summary>
    /// Stays at default(PageEnum) unless a "page" entry of that type arrives.
    /// </summary>
    PageEnum page;

    public LocalizedString SpulennummerText => LocalizedString.Set(LanguageService.Sprache.SpuleMultiAuswahl_Spulennummer, "Sprache.SpuleMultiAuswahl_Spulennummer");
    public LocalizedString ManuelleEingabeText => LocalizedString.Set(LanguageService.Sprache.SpuleMultiAuswahl_ManuelleEingabe, "Sprache.SpuleMultiAuswahl_ManuelleEingabe");
    public LocalizedString KunststoffspuleText => LocalizedString.Set(LanguageService.Sprache.SpuleMultiAuswahl_Kunststoffspule, "Sprache.SpuleMultiAuswahl_Kunststoffspule");
    public LocalizedString AuswahlKunststoffspuleText => LocalizedString.Set(LanguageService.Sprache.SpuleMultiAuswahl_AuswahlKunststoffspule, "Sprache.SpuleMultiAuswahl_AuswahlKunststoffspule");

    public SpuleMultiAuswahlPageViewModel(NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LanguageService.LocalizationResourceManager.GetString("SpuleMultiAuswahl_Titel"));
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing "page" entry, or one of another type, leaves the previous value unchanged.
        if (query.TryGetValue("page", out var value) && value is PageEnum p)
            page = p;
    }

    [RelayCommand]
    Task Numerisch() => NavigationService.GoToAsync("SpuleMultiManuellPage", new Dictionary<string, object> { { "page", page } });

    [RelayCommand]
    Task Kunststoffspule() => NavigationService.GoToAsync("SpuleMultiKunststoffPage");
}
