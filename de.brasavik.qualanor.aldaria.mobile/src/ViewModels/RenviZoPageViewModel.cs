/*
 * Shows the signed-in user's account data and offers a logout command. The constructor copies the
 * name, e-mail and company from GlobalData once. Logout signs out through the token service and
 * then puts a new login page in place of the shell. It is guarded by the base class semaphore, so
 * overlapping taps do nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using qualanor.aldariaMaui.Services;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using Microsoft.Maui.Controls;
using de.brasavik.qualanor.aldaria.mobile.Views;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

public partial class RenviZoPageViewModel : ViewModelBase
{
    private string _name;
    public string Name
    {
        get => _name;
        // SetProperty stores the value and notifies the view only when it differs from the stored
        // one; the same holds for EMail and Firma.
        set => SetProperty(ref _name, value);
    }

    private string _email;
    public string EMail
    {
        get => _email;
        set => SetProperty(ref _email, value);
    }

    private string _firma;
    public string Firma
    {
        get => _firma;
        set => SetProperty(ref _firma, value);
    }

    public LocalizedString MeinKontoText
    {
        get
        {
            return new LocalizedString(() => LocalizationResourceManager.GetStringName(Sprache.RenviZo_MeinKonto, "Sprache.RenviZo_MeinKonto"));
        }
    }

    public LocalizedString AbmeldenText
    {
        get
        {
            return new LocalizedString(() => LocalizationResourceManager.GetStringName(Sprache.RenviZo_Abmelden, "Sprache.RenviZo_Abmelden"));
        }
    }

    private readonly ITokenService tokenService;
    /// <summary>
    /// Kept so that the login view model is resolved only when a logout happens, not when this page
    /// is built.
    /// </summary>
    private readonly IServiceProvider serviceProvider;

    public RenviZoPageViewModel(
        ITokenService tokenService,
        IServiceProvider serviceProvider,
        NavigationService navigationService,
        IConnectionChecker connectionChecker,
        GlobalData globalData) : base(navigationService, connectionChecker, globalData)
    {


        Title = new LocalizedString(() => LocalizationResourceManager.GetStringName(Sprache.RenviZo_Titel, "Sprache.RenviZo_Titel"));
        // Values are copied once at construction. If no user details exist, Name, EMail and Firma
        // stay null.
        if (GlobalData.CurrentUserDetails != null)
        {
            Name = GlobalData.CurrentUserDetails.FriendlyName;
            EMail = GlobalData.CurrentUserDetails.EMail;
            Firma = GlobalData.CurrentUserDetails.Firma;
        }

        this.tokenService = tokenService;
        this.serviceProvider = serviceProvider;
    }

    [RelayCommand]
    async Task Logout()
    {
        // Wait(0) does not block; a second tap while a logout is running returns immediately.
        if (!_exclusiveAction.Wait(0))
            return;

        try
        {
            // If this call throws, the root page is not replaced and the exception leaves the
            // command, but only after the finally block has released the semaphore.
            await tokenService.LogoutAsync();

            // A fresh login view model is resolved, and the login page replaces the whole shell as the
            // window's root inside a new NavigationPage.
            var loginViewModel = serviceProvider.GetRequiredService<LoginPageViewModel>();
            App.Current!.Windows[0].Page = new NavigationPage(new LoginPage(loginViewModel));
        }
        finally
        {
            // Releasing here on every path after Wait(0) succeeded lets a later tap start a new
            // logout, even when the previous one failed.
            _exclusiveAction.Release();
        }
    }
}
