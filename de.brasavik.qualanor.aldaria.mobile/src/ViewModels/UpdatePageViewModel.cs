/*
 * Loads the service's version information when the page appears, picks the text in the app's
 * current language and shows its title and body; a second command opens the store link in the
 * browser. Both commands report problems through the base class's ErrorMessage, and Appearing
 * shows the loading view only while it fetches.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// Shown instead of the login when the service requires a newer app: the service's texts for the current
/// language and the way to the store.
/// </summary>
public partial class UpdatePageViewModel : ViewModelBase
{
    [ObservableProperty]
    string versionText;

    public LocalizedString UpdateButtonText => new(() => LocalizationResourceManager.GetString("Update_AppAktualisieren"));

    private readonly IVersionInformationService versionInformationService;
    private readonly IStoreLinkService storeLinkService;

    public UpdatePageViewModel(IVersionInformationService versionInformationService, IStoreLinkService storeLinkService, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        this.versionInformationService = versionInformationService;
        this.storeLinkService = storeLinkService;
    }

    [RelayCommand]
    async Task Appearing()
    {
        ShowLoadingView = true;
        // Cleared first so that an error from an earlier appearing does not stay on screen after a
        // successful load.
        ErrorMessage = "";
        try
        {
            var texts = (await versionInformationService.GetVersionInformation())?.Texts;
            // With culture "de" and texts for "en" and "de", the "de" text is chosen; with only
            // "en" and "fr", the first one ("en") is used. If no information or no texts arrive,
            // text is null and the page shows an empty title and no body.
            var text = texts?.FirstOrDefault(x => x.Culture == LocalizationResourceManager.CurrentCulture.TwoLetterISOLanguageName) ?? texts?.FirstOrDefault();
            Title = new LocalizedString(() => text?.Title ?? "");
            VersionText = text?.Text;
        }
        catch (Exception)
        {
            ErrorMessage = Sprache.UnerwarteterFehler;
        }
        finally
        {
            ShowLoadingView = false;
        }
    }

    [RelayCommand]
    async Task OpenStore()
    {
        var uri = storeLinkService.GetStoreUri();
        // A missing store URI and a browser that reports it could not open the address both end in
        // the same generic error.
        if (uri == null || !await Browser.Default.OpenAsync(uri))
            ErrorMessage = Sprache.UnerwarteterFehler;
    }
}
