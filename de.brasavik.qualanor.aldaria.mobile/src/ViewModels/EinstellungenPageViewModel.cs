/*
 * Backs the settings page. The language picker writes GlobalData.Sprache, saves it and switches
 * LocalizationResourceManager.CurrentCulture, which raises CultureChanged for every
 * LocalizedString and view model. The two switches show the current location and camera
 * permission, refreshed by Appearing. Changes to them go through SwitchPermissionAsync, which
 * counts refusals in GlobalData to know when the system dialog no longer appears. OfflineSync
 * synchronizes the app store, the user-specific store and the postcodes in turn behind the loading
 * view. The permission commands and the sync share the base semaphore, so only one of them runs at
 * a time.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using Microsoft.Extensions.DependencyInjection;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// A language of the picker; Code is what GlobalData.Sprache keeps.
/// </summary>
public class SprachenItem
{
    /// <summary>
    /// A language code such as "de" or "en", compared with GlobalData.Sprache and passed to
    /// CultureInfo.
    /// </summary>
    public string Code { get; set; }
    public LocalizedString Bezeichnung { get; set; }
}

/// <summary>
/// Settings: language, location and camera permission, and syncing the offline data.
/// </summary>
public partial class EinstellungenPageViewModel : ViewModelBase
{
    [ObservableProperty]
    SprachenItem spracheSelected;

    [ObservableProperty]
    bool ortung;

    [ObservableProperty]
    bool kamera;

    [ObservableProperty]
    List<SprachenItem> sprachenListe;

    /// <summary>
    /// Each getter returns a new LocalizedString. After a culture change, the base class's change
    /// notice with an empty name makes the bindings fetch them again.
    /// </summary>
    public LocalizedString TitelText => new(() => LocalizationResourceManager.GetString("Einstellungen_EinstellungKartenTitel"));
    public LocalizedString SpracheText => new(() => LocalizationResourceManager.GetString("Einstellungen_Sprache"));
    public LocalizedString SpracheTitelText => new(() => LocalizationResourceManager.GetString("Einstellungen_SpracheTitel"));
    public LocalizedString OrtungsdiensteerlaubenText => new(() => LocalizationResourceManager.GetString("Einstellungen_Ortungsdiensteerlauben"));
    public LocalizedString KameranutzungerlaubenText => new(() => LocalizationResourceManager.GetString("Einstellungen_Kameranutzungerlauben"));
    public LocalizedString OfflineDatensynchronisierenText => new(() => LocalizationResourceManager.GetString("Einstellungen_OfflineDatensynchronisieren"));

    private readonly AppDbContext context;
    private readonly PostleitzahlDbContext postcontext;
    private readonly IServiceScopeFactory serviceScopeFactory;
    private readonly IAlertService alertService;

    public EinstellungenPageViewModel(
        AppDbContext context,
        PostleitzahlDbContext postcontext,
        IServiceScopeFactory serviceScopeFactory,
        IAlertService alertService,
        NavigationService navigationService,
        IConnectionChecker connectionChecker,
        GlobalData globalData) : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Einstellungen_Titel"));
        this.context = context;
        this.postcontext = postcontext;
        this.serviceScopeFactory = serviceScopeFactory;
        this.alertService = alertService;

        // Fields are assigned here rather than properties, so OnSpracheSelectedChanged does not
        // run during construction.
        sprachenListe = [new() { Code = "de", Bezeichnung = new(() => LocalizationResourceManager.GetString("Deutsch")) }, new() { Code = "en", Bezeichnung = new(() => LocalizationResourceManager.GetString("Englisch")) }];
        // An unknown or empty saved code falls back to the first entry, "de".
        spracheSelected = SprachenListe.FirstOrDefault(x => x.Code == GlobalData.Sprache) ?? SprachenListe[0];
    }

    /// <summary>
    /// A new language changes every text at once and is kept for the next start.
    /// </summary>
    partial void OnSpracheSelectedChanged(SprachenItem value)
    {
        // Null comes when the picker clears its selection. Selecting the current language again
        // neither saves nor switches the culture.
        if (value == null || value.Code == GlobalData.Sprache)
            return;
        // The code is saved before the switch, so the choice is restored on the next start.
        GlobalData.Sprache = value.Code;
        GlobalData.SaveProperties();
        LocalizationResourceManager.CurrentCulture = new CultureInfo(value.Code);
        // A new list makes the picker read the names again; the items stay, and with them the selection.
        SprachenListe = [.. SprachenListe];
    }

    [RelayCommand]
    async Task Appearing()
    {
        // Only the status is read and no request is made, so opening the page shows no system
        // dialog.
        Ortung = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted;
        Kamera = await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Granted;
    }

    [RelayCommand]
    async Task OrtungSwitch(bool ortung)
    {
        // The parameter is the switch's new position. Ortung is then set to the real grant state,
        // so a refused or cancelled request flips the switch back.
        Ortung = await SwitchPermissionAsync<Permissions.LocationWhenInUse>(ortung, GlobalData.StandortDenyCount, x => GlobalData.StandortDenyCount = x,
            Sprache.Dialog_StandortBerechtigung_Titel, Sprache.Dialog_StandortBerechtigung_Erteilen, Sprache.Dialog_StandortBerechtigung_Aendern);
    }

    [RelayCommand]
    async Task KameraSwitch(bool kamera)
    {
        Kamera = await SwitchPermissionAsync<Permissions.Camera>(kamera, GlobalData.CameraDenyCount, x => GlobalData.CameraDenyCount = x,
            Sprache.Dialog_KameraBerechtigung_Titel, Sprache.Dialog_KameraBerechtigung_Erteilen, Sprache.Dialog_KameraBerechtigung_Aendern);
    }

    /// <summary>
    /// Switching on asks for the permission; after two refusals (one on iOS) the system no longer asks, so the
    /// settings are offered. A granted permission can only be withdrawn in the settings. Returns whether it is granted.
    /// </summary>
    private async Task<bool> SwitchPermissionAsync<T>(bool an, int denyCount, Action<int> setDenyCount, string titel, string erteilen, string aendern)
        where T : Permissions.BasePermission, new()
    {
        var status = await Permissions.CheckStatusAsync<T>();
        // Nothing is done when the switch already matches the grant or another exclusive action is
        // running. The returned grant state puts the switch back where it belongs.
        if (an == (status == PermissionStatus.Granted) || !await _exclusiveAction.WaitAsync(0))
            return status == PermissionStatus.Granted;

        try
        {
            // Example: on Android with denyCount 1 the app still requests the permission. On iOS
            // with denyCount 1, on Android with 2, or when switching off, the settings dialog is
            // shown instead.
            if (!an || denyCount >= 2 || (denyCount >= 1 && DeviceInfo.Platform == DevicePlatform.iOS))
            {
                // The "grant" text is shown when switching on and the "change" text when switching
                // off. The returned state is the unchanged current one, because any change happens
                // in the system settings.
                if (await alertService.ShowConfirmationAsync(titel, an ? erteilen : aendern, Sprache.Dialog_ZuDenEinstellungen, Sprache.Abbrechen))
                    AppInfo.ShowSettingsUI();
                return status == PermissionStatus.Granted;
            }

            status = await Permissions.RequestAsync<T>();
            // A grant resets the count to 0, and each refusal adds one. Example: 0, then 1, then
            // 2, after which the next switch-on opens the settings dialog.
            setDenyCount(status == PermissionStatus.Granted ? 0 : denyCount + 1);
            // Persists the count that the setter wrote into GlobalData.
            GlobalData.SaveProperties();
            return status == PermissionStatus.Granted;
        }
        finally
        {
            _exclusiveAction.Release();
        }
    }

    /// <summary>
    /// The full sync of the first login: queued messages out, read tables, the user's tables and the postcodes in.
    /// </summary>
    [RelayCommand]
    async Task OfflineSync()
    {
        // The connection is checked before the semaphore is taken, so this early return needs no
        // release.
        if (!ConnectionChecker.IsConnected)
        {
            await alertService.ShowAlertAsync(Sprache.Dialog_KeineInternetverbindung_Titel, Sprache.Dialog_KeineInternetverbindung_SyncOfflineDaten, Sprache.OK);
            return;
        }
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        ShowLoadingView = true;
        try
        {
            await context.SynchronizeAsync();
            // UserSpecificAppDbContext is resolved in its own scope and disposed after its sync
            // rather than held by this view model.
            using (var scope = serviceScopeFactory.CreateScope())
            {
                await scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>().SynchronizeAsync();
            }
            // Postcodes are pulled last. An exception in an earlier step skips the later ones, and
            // finally still hides the loading view and releases the semaphore.
            await postcontext.PullPostleitzahl();
        }
        finally
        {
            ShowLoadingView = false;
            _exclusiveAction.Release();
        }
    }
}
