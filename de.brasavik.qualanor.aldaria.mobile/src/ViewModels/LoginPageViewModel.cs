/*
 * Logs a user in to the web API and prepares local data before the main shell opens. The Login
 * command checks connectivity and input, sends credentials with a fresh signing key through the
 * token service, and loads the user's details from a remote table. It then creates the per-user
 * database and stores details and claims in the shared GlobalData. Next it runs either a full sync
 * or a pull of two configuration tables, depending on the stored sync version. Finally it replaces
 * the root page with AppShell. RemoteTableClientHelper builds the authenticated datasync clients.
 */
using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using qualanor.aldariaMaui.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

public partial class LoginPageViewModel : ViewModelBase
{
    /// <summary>
    /// Generates the bindable EMail property; its value is also the filter for the remote
    /// UserDetails query.
    /// </summary>
    [ObservableProperty]
    string eMail = string.Empty;

    [ObservableProperty]
    string passwort = string.Empty;

    /// <summary>
    /// True only while the full-sync branch runs.
    /// </summary>
    [ObservableProperty]
    bool showLadehinweis;

    public LocalizedString LoginText
    {
        get
        {
            return new LocalizedString(() => LocalizationResourceManager.GetString("Login_Login"));
        }
    }

    public LocalizedString PlaceholderEMail
    {
        get
        {
            return new LocalizedString(() => LocalizationResourceManager.GetString("Login_Placeholder_EMail"));
        }
    }

    public LocalizedString PlaceholderPasswort
    {
        get
        {
            return new LocalizedString(() => LocalizationResourceManager.GetString("Login_Placeholder_Passwort"));
        }
    }

    public LocalizedString LadehinweisText
    {
        get
        {
            return new LocalizedString(() => LocalizationResourceManager.GetString("Login_Ladezeit_Hinweis"));
        }
    }



    private readonly IHttpClientFactory httpClientFactory;
    private readonly PostleitzahlDbContext postcontext;
    private readonly AppDbContext context;
    /// <summary>
    /// Used to resolve UserSpecificAppDbContext in short-lived scopes instead of injecting it
    /// directly.
    /// </summary>
    private readonly IServiceScopeFactory serviceScopeFactory;
    /// <summary>
    /// Resolves AppShellViewModel at the end of a successful login.
    /// </summary>
    private readonly IServiceProvider provider;
    private readonly ITokenService tokenService;
    public LoginPageViewModel(
        IHttpClientFactory httpClientFactory,
        PostleitzahlDbContext postcontext,
        AppDbContext context,
        IServiceScopeFactory serviceScopeFactory,
        NavigationService navigationService,
        IServiceProvider provider,
        IConnectionChecker connectionChecker,
        ITokenService tokenService,
        GlobalData globalData) : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Login_Titel"));
        // Starts with no error text so nothing stale is shown.
        ErrorMessage = "";

        this.httpClientFactory = httpClientFactory;
        this.postcontext = postcontext;
        this.context = context;
        this.serviceScopeFactory = serviceScopeFactory;
        this.provider = provider;
        this.tokenService = tokenService;
    }

    /// <summary>
    /// Handler zum Login an die Web-API
    /// </summary>
    [RelayCommand]
    async Task Login(object obj)
    {
        ShowLoadingView = true;
        Microsoft.Maui.Devices.DeviceDisplay.KeepScreenOn = true;
        ErrorMessage = "";
        
        // A zero timeout makes this a non-blocking try: if another login holds the gate, this call
        // returns at once. Each path past this point releases the gate in the finally block.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            if (!ConnectionChecker.IsConnected)
            {
                ErrorMessage = Sprache.Login_Error_KeineInternetverbindung;
                return;
            }

            // Whitespace-only input counts as missing.
            if (string.IsNullOrWhiteSpace(EMail) || string.IsNullOrWhiteSpace(Passwort))
            {
                ErrorMessage = Sprache.Login_Error_EMailPasswordUngueltig;
                return;
            }

            try
            {
                var user = new User
                {
                    EMail = EMail,
                    Passwort = Passwort
                };

                // The key bytes from SigningKeyHelper are Base64-encoded and sent along with the
                // credentials.
                user.Key = Convert.ToBase64String(await SigningKeyHelper.CreateKeysAsync());
                await tokenService.LoginAsync(user);


                // FirstOrDefault below stores null when no remote record matches the e-mail.
                var userDetails = await RemoteTableClientHelper.GetClient<UserDetails>(httpClientFactory).Where(x => x.EMail == EMail)
                    .ToListAsync();

                GlobalData.CurrentUserDetails = userDetails.FirstOrDefault();
                GlobalData.SaveProperties();
            }
            catch (HttpRequestException)
            {
                // Network-level failures get their own message, separate from rejected
                // credentials.
                ErrorMessage = Sprache.Login_Error_AnmeldevorgangNichtDurchgefuehrt;
                return;
            }
            catch (Exception ex)
            {
                // If the message is exactly "Unerwartet", the generic error is shown. If it
                // contains "Anmeldung nicht möglich", the too-many-customer-rights text is shown.
                // Any other message maps to invalid e-mail or password.
                ErrorMessage = ex.Message != "Unerwartet" ? (ex.Message.Contains("Anmeldung nicht möglich") ? Sprache.Login_Error_ZuVieleKundenrechte : Sprache.Login_Error_EMailPasswordUngueltig) : Sprache.Login_Error_Fehler;
                return;
            }

            var currentUser = await tokenService.GetCurrentUserOrNullAsync();

            // A missing user or a default UserId ends the login with ErrorMessage still empty.
            if (currentUser is null || currentUser.UserId == default)
            {
                return;
            }

            //erzeugt die User spezifische Datenbank
            using (var scope = serviceScopeFactory.CreateScope())
            {
                var usercontext = scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>(); 
#pragma warning disable S6966 // Awaitable method should be used
                // The context comes from its own scope and is disposed when the scope closes.
                usercontext.Database.EnsureCreated(); 
#pragma warning restore S6966 // Awaitable method should be used
            } 
            
            // Claims are saved only once the per-user database exists.
            GlobalData.CurrentUserClaims = currentUser.UserClaims;
            GlobalData.SaveProperties();

            // A full sync (the user's tables too) plus the postal-code pull runs when nothing has been
            // synced yet or the stored version is below the minimum. The loading hint covers this longer path.
            if (GlobalData.LastSyncedVersion == null || GlobalData.LastSyncedVersion < Values.MinimumSyncVersion)
            {
                ShowLadehinweis = true;
                // The order is shared tables first, then the user's tables in a fresh scope, then
                // postal codes.
                await context.SynchronizeAsync();
                using (var scope = serviceScopeFactory.CreateScope())
                    await scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>().SynchronizeAsync();
                await postcontext.PullPostleitzahl();
                ShowLadehinweis = false;
            }
            else
            {
                // The using declaration keeps this scope alive until the end of the else block.
                using var scope = serviceScopeFactory.CreateScope();
                var usercontext = scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>();
                //Aktualisiert die Client spezifischen Konfigurationstabellen bei Login
                try
                {
                    // Exceptions from these two pulls are caught, so the login still completes
                    // without them.
                    await usercontext.AbholadresseKonfiguration.PullAsync();
                    await usercontext.KundeKonfiguration.PullAsync();
                }
                catch (Exception)
                {
                }
            }

            // When LockUpdatePage is set, the current page stays and no shell is created.
            if (!App.LockUpdatePage)
            {
                var viewmodel = provider.GetRequiredService<AppShellViewModel>();
                await viewmodel.AppearingAsync();

                // The shell view model is prepared before the first window's root page is swapped.
                App.Current!.Windows[0].Page = new AppShell(viewmodel);
            }
        }
        finally
        {
            // Runs on every exit after the gate was taken, restoring the screen state and
            // releasing the gate for the next attempt.
            ShowLoadingView = false;
            Microsoft.Maui.Devices.DeviceDisplay.KeepScreenOn = false;
            _exclusiveAction.Release();
        }
    }
}

public static class RemoteTableClientHelper
{
    /// <summary>
    /// Uses the "WithAuth" named HttpClient and a table path built from the entity type name. For
    /// example, UserDetails maps to "tables/UserDetails", relative to the client's base address.
    /// </summary>
    public static DatasyncServiceClient<TEntity> GetClient<TEntity>(IHttpClientFactory httpClientFactory) where TEntity : class
    {
        var httpclient = httpClientFactory.CreateClient("WithAuth");
        return new DatasyncServiceClient<TEntity>(new Uri("tables/" + typeof(TEntity).Name, UriKind.Relative), httpclient);
    }
}
