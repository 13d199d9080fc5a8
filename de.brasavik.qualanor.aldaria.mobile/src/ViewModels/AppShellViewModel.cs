/*
 * Drives the shell menu. AppearingAsync copies the signed-in user's name, e-mail and company from
 * GlobalData and sets the Show flags from the user's claims through HatRecht, so the
 * rights-dependent sections stay hidden until it has run. OpenTab, OpenDatenschutz and Abmelden
 * are the menu's commands. Abmelden takes the base class's one-slot semaphore, so a second tap
 * while signing out is dropped. After the logout it replaces the first window's root page with a
 * new login page whose view model comes from the service provider.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using de.brasavik.qualanor.aldaria.mobile.Views;
using Microsoft.Extensions.DependencyInjection;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// Menu of the shell: the user header, the sections the user's rights allow, privacy link and sign-out.
/// </summary>
public partial class AppShellViewModel : ViewModelBase
{
    /// <summary>Anwendungsrechte (values of the AR claims).</summary>
    public const string RechtSpulenstammdaten = "edffceb8-5cf7-ea11-b298-82ea2b11832b";
    /// <summary>
    /// Either of these two project rights opens the projects section, but only together with
    /// RechtSpulenstammdaten, as AppearingAsync combines them.
    /// </summary>
    public const string RechtProjektadministration = "48ab05a5-f112-eb11-b29a-82ea2b11832b";
    public const string RechtProjektverwaltung = "49ab05a5-f112-eb11-b29a-82ea2b11832b";
    public const string RechtFreimeldung = "6436d18d-62d3-4feb-a5e9-a684c930c2ad";

    [ObservableProperty]
    string userFriendlyName;

    [ObservableProperty]
    string userEMail;

    [ObservableProperty]
    string userFirma;

    /// <summary>
    /// These two start visible and AppearingAsync never changes them; the other Show flags start
    /// hidden until it runs.
    /// </summary>
    [ObservableProperty]
    bool showUebersicht = true;

    [ObservableProperty]
    bool showSpulescannen = true;

    [ObservableProperty]
    bool showMaterialverbrauchbuchen;

    [ObservableProperty]
    bool showFreimeldung;

    [ObservableProperty]
    bool showProjekte;

    [ObservableProperty]
    bool showStandortaktualisieren;

    private readonly ITokenService tokenService;
    private readonly IDatenschutzInformationService datenschutzInformationService;
    /// <summary>
    /// Used to resolve LoginPageViewModel at sign-out time rather than at construction.
    /// </summary>
    private readonly IServiceProvider provider;

    public AppShellViewModel(
        ITokenService tokenService,
        IDatenschutzInformationService datenschutzInformationService,
        IServiceProvider provider,
        NavigationService navigationService,
        IConnectionChecker connectionChecker,
        GlobalData globalData) : base(navigationService, connectionChecker, globalData)
    {
        this.tokenService = tokenService;
        this.datenschutzInformationService = datenschutzInformationService;
        this.provider = provider;
    }

    /// <summary>
    /// A right counts when a claim whose type starts with "AR" carries its id.
    /// </summary>
    public static bool HatRecht(GlobalData globalData, string recht)
        => globalData.CurrentUserClaims?.Any(x => x.Type.StartsWith("AR") && x.Value == recht) == true;

    public Task AppearingAsync()
    {
        // A null CurrentUserDetails leaves all three header fields null.
        UserFriendlyName = GlobalData.CurrentUserDetails?.FriendlyName;
        UserEMail = GlobalData.CurrentUserDetails?.EMail;
        UserFirma = GlobalData.CurrentUserDetails?.Firma;

        // Overview and drum lookup are always there; booking, location and projects need the drum master data right.
        ShowMaterialverbrauchbuchen = HatRecht(GlobalData, RechtSpulenstammdaten);
        ShowStandortaktualisieren = ShowMaterialverbrauchbuchen;
        // Example: a user with RechtSpulenstammdaten and RechtProjektverwaltung sees projects; a
        // user with RechtProjektadministration but without the drum master data right does not.
        ShowProjekte = ShowMaterialverbrauchbuchen && (HatRecht(GlobalData, RechtProjektadministration) || HatRecht(GlobalData, RechtProjektverwaltung));
        // Freimeldung depends only on its own right, not on the drum master data right.
        ShowFreimeldung = HatRecht(GlobalData, RechtFreimeldung);
        return Task.CompletedTask;
    }

    [RelayCommand]
    Task Appearing() => AppearingAsync();

    [RelayCommand]
    Task OpenTab(string route) => NavigationService.SelectTabAsync(route);

    /// <summary>
    /// Opens the privacy page for the current language in the browser.
    /// </summary>
    [RelayCommand]
    async Task OpenDatenschutz()
    {
        var links = (await datenschutzInformationService.GetDatanschutzInformation())?.Links;
        // Example: with links for "de" and "en" and English as the current culture, the "en" link
        // is opened. For a language with no link, the first link is used. No information or an
        // empty list opens nothing.
        var link = links?.FirstOrDefault(x => x.Culture == LocalizationResourceManager.CurrentCulture.TwoLetterISOLanguageName) ?? links?.FirstOrDefault();
        if (link != null)
            await Browser.Default.OpenAsync(link.Link);
    }

    [RelayCommand]
    async Task Abmelden(string obj)
    {
        // WaitAsync(0) returns false at once when another exclusive command holds the slot, so
        // this tap does nothing.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            await tokenService.LogoutAsync();

            var loginViewModel = provider.GetRequiredService<LoginPageViewModel>();
            // Replacing the first window's root page discards the shell and its navigation stack.
            App.Current!.Windows[0].Page = new NavigationPage(new LoginPage(loginViewModel));
        }
        finally
        {
            // The release is in finally, so a logout that throws does not block every exclusive
            // command of this view model.
            _exclusiveAction.Release();
        }
    }
}
