/*
 * Reports drum locations one scan at a time and keeps a record of the drums reported during the
 * current visit. Appearing resets that record and the counters, asks for location permission and
 * shows the current position from IStandortService. Scan then validates each barcode against the
 * synced Seriennummer rows, skips repeats and sends the location. It counts the drum only when
 * GlobalData.StandortDenyCount records no refusal and a position string is available. The
 * _exclusiveAction gate drops a barcode that arrives while another is still being processed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using qualanor.aldariaMaui.Services;
using ZXing.Net.Maui;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// Scanner of the location tab: every drum scanned is reported at the device's current position.
/// </summary>
public partial class SpuleMultiScannenStandortPageViewModel : ViewModelBase
{
    [ObservableProperty]
    string standort;

    [ObservableProperty]
    bool isTorchOn;

    [ObservableProperty]
    int anzahlSpulen;

    /// <summary>
    /// True once a drum was reported; Fertig then takes the place of Abbrechen.
    /// </summary>
    [ObservableProperty]
    bool showFertig;

    public LocalizedString AktuellerStandortText => new(() => LocalizationResourceManager.GetString("SpuleMultiScannen_AktuellerStandort"));
    public LocalizedString AktualisierteSpulenText => new(() => LocalizationResourceManager.GetString("SpuleMultiScannen_AktualisierteSpulen"));
    public LocalizedString KabelspulenScannenText => new(() => LocalizationResourceManager.GetString("SpuleMultiScannen_KabelspulenScannenText"));
    public LocalizedString AbbrechenText => new(() => LocalizationResourceManager.GetString("Abbrechen"));
    public LocalizedString FertigText => new(() => LocalizationResourceManager.GetString("SpuleMultiScannen_Fertig"));

    /// <summary>
    /// Numbers reported during the current visit; Appearing clears it, so the same drum can be
    /// reported again on a later visit.
    /// </summary>
    private readonly List<string> spulen = new();
    private readonly IStandortService standortService;
    private readonly IAlertService alertService;
    private readonly AppDbContext context;

    public SpuleMultiScannenStandortPageViewModel(IStandortService standortService, IAlertService alertService, AppDbContext context, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Standort_Titel"));
        this.standortService = standortService;
        this.alertService = alertService;
        this.context = context;
    }

    [RelayCommand]
    async Task Appearing()
    {
        spulen.Clear();
        AnzahlSpulen = 0;
        ShowFertig = false;
        // The title is set in advance, so the permission and position failures below only need to
        // set ErrorMessage.
        ErrorMessageTitle = Sprache.Standort_Error_StandortermittlungTitel;
        ErrorMessage = "";
        Standort = null;
        try
        {
            // Unlike the location tab, a refusal here is not counted in StandortDenyCount, and the
            // early return also skips the position message below.
            if (await standortService.CheckAndRequestLocationPermission() != PermissionStatus.Granted)
            {
                ErrorMessage = Sprache.Standort_Error_StandortermittlungKeineBerechtigung;
                return;
            }
            // The position the location tab found is used while it is valid.
            await standortService.GetCurrentStandortAsync();
            Standort = standortService.GetStandortAsString();
        }
        catch (Exception)
        {
        }
        // Reached after success or after a swallowed exception; a null Standort from either path
        // gives the position message.
        if (Standort == null)
            ErrorMessage = Sprache.Standort_Error_StandortermittlungStandortNichtErmittelt;
    }

    [RelayCommand]
    void Disappearing() => IsTorchOn = false;

    [RelayCommand]
    void ToggleTorch() => IsTorchOn = !IsTorchOn;

    /// <summary>
    /// Sends the location of a drum within a synced Seriennummer range; a drum already reported on this page is not
    /// sent again.
    /// </summary>
    [RelayCommand]
    async Task Scan(BarcodeResult result)
    {
        // WaitAsync(0) does not wait, so a barcode arriving while the previous one is still being
        // handled is dropped rather than queued.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            ErrorMessageTitle = "";
            ErrorMessage = "";
            var spulennummer = result?.Value?.Trim();
            if (string.IsNullOrEmpty(spulennummer))
            {
                ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_UnerwarteterFehlerTitel;
                ErrorMessage = Sprache.SpuleMultiScannen_Error_UnerwarteterFehlerBarcode;
                return;
            }
            // The check short-circuits: a number with a non-digit, e.g. "12A4", never reaches the
            // database.
            if (!spulennummer.All(char.IsDigit) || await context.FindSeriennummerAsync(spulennummer) == null)
            {
                ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_KeineGueltigeSpuleTitel;
                ErrorMessage = Sprache.SpuleMultiScannen_Error_KeineGueltigeSpuleText;
                return;
            }
            // Only successfully reported drums are in spulen, so a drum that failed earlier for
            // lack of permission or position can be scanned again.
            if (spulen.Contains(spulennummer))
            {
                ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_SpulebereitserfasstTitel;
                ErrorMessage = Sprache.SpuleMultiScannen_Error_SpulebreitserfasstStandort;
                return;
            }

            // As on the location tab: after two refusals (one on iOS) the system no longer asks, so the settings are offered.
            if (GlobalData.StandortDenyCount >= 2 || (GlobalData.StandortDenyCount >= 1 && DeviceInfo.Platform == DevicePlatform.iOS))
            {
                // Example: with StandortDenyCount at 1 this dialog shows on iOS but not on
                // Android, and at 2 it shows on both. The send below runs whatever the answer.
                if (await alertService.ShowConfirmationAsync(Sprache.Dialog_StandortBerechtigung_Titel, Sprache.Dialog_StandortBerechtigung_Erteilen, Sprache.Dialog_ZuDenEinstellungen, Sprache.Abbrechen))
                    AppInfo.ShowSettingsUI();
            }

            try
            {
                // The permission result is not checked before this call; its outcome shows up
                // afterwards in StandortDenyCount and in the service's position string.
                await standortService.SendSpulenStandort(spulennummer);
            }
            catch (HttpRequestException)
            {
                // Without a connection the message stays in the offline store and goes with the next sync.
            }

            // The service counts a refusal and sends nothing without permission or position.
            if (GlobalData.StandortDenyCount > 0)
            {
                // The drum is not added to spulen, so the user can scan it again once permission
                // is granted.
                ErrorMessageTitle = Sprache.Standort_Error_StandortermittlungTitel;
                ErrorMessage = Sprache.Standort_Error_StandortermittlungKeineBerechtigung;
                return;
            }
            // Read again after the send, so the page shows the position the service holds after
            // this drum.
            Standort = standortService.GetStandortAsString();
            if (Standort == null)
            {
                ErrorMessageTitle = Sprache.Standort_Error_StandortermittlungTitel;
                ErrorMessage = Sprache.Standort_Error_StandortermittlungStandortNichtErmittelt;
                return;
            }

            // The drum is added only after every check has passed. AnzahlSpulen mirrors
            // spulen.Count, and ShowFertig stays true until the next Appearing.
            spulen.Add(spulennummer);
            AnzahlSpulen = spulen.Count;
            ShowFertig = true;
        }
        catch (Exception)
        {
            // Covers any other failure, including one in the lookup or the settings dialog; the
            // drum is not added.
            ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_UnerwarteterFehlerTitel;
            ErrorMessage = Sprache.SpuleMultiScannen_Error_UnerwarteterFehlerText;
        }
        finally
        {
            // Released on every path, so a failing scan does not block later ones.
            _exclusiveAction.Release();
        }
    }

    [RelayCommand]
    Task Fertig() => NavigationService.GoToAsync("..");

    /// <summary>
    /// Going back leaves the drums already sent as they are; only the per-visit record is lost.
    /// </summary>
    [RelayCommand]
    Task Cancel() => NavigationService.GoToAsync("..");
}
