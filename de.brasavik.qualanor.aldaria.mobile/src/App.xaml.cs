using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using de.brasavik.qualanor.aldaria.mobile.Views;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile;

public partial class App : Application
{
    /// <summary>
    /// Set while the update page is shown; the login then does not swap in the shell.
    /// </summary>
    public static bool LockUpdatePage { get; set; }

    private readonly IServiceProvider provider;

    public App(IServiceProvider provider, GlobalData globalData, IPreferencesService preferencesService)
    {
        InitializeComponent();
        this.provider = provider;

        // The language chosen in the settings; before any choice the device's language (English, otherwise German).
        globalData.Sprache = preferencesService.ReadProperty("Sprache", null) ?? (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en" ? "en" : "de");
        LocalizationResourceManager.CurrentCulture = new CultureInfo(globalData.Sprache);
    }

    /// <summary>
    /// The app starts on the login page, in a NavigationPage as the logout builds it too. An app older than the
    /// service's minimum version is sent to the update page.
    /// </summary>
    protected override Window CreateWindow(IActivationState activationState)
    {
        var window = new Window(new NavigationPage(new LoginPage(provider.GetRequiredService<LoginPageViewModel>())));
        LockUpdatePage = false;
        _ = CheckVersionAsync(window);
        return window;
    }

    private async Task CheckVersionAsync(Window window)
    {
        try
        {
            if ((await provider.GetRequiredService<IVersionInformationService>().IsUpdateRequired())?.IsUpdateRequired == true)
            {
                LockUpdatePage = true;
                window.Dispatcher.Dispatch(() => window.Page = provider.GetRequiredService<UpdatePage>());
            }
        }
        catch (Exception)
        {
            // Without an answer (no connection) the login stays.
        }
    }
}
