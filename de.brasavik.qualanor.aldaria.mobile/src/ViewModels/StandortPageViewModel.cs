/*
 * Finds the device position for the location tab and shows it as text. Appearing runs under the
 * loading view and is gated by _exclusiveAction. In order, it checks the connection, offers the
 * system settings after repeated refusals, requests permission while keeping
 * GlobalData.StandortDenyCount up to date, and asks IStandortService to update the location before
 * reading its string. Each failure sets ErrorMessage under a preset title, with separate messages
 * for unsupported and disabled location services. Scan opens the multi scanner that reports drum
 * locations.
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
/// Location tab: shows the device's current position as an address; scanning drums there reports their location.
/// </summary>
public partial class StandortPageViewModel : ViewModelBase
{
    [ObservableProperty]
    string standort;

    /// <summary>
    /// Set by the page while it is shown.
    /// </summary>
    [ObservableProperty]
    bool inView;

    public LocalizedString IhrAktuellerStandortText => new(() => LocalizationResourceManager.GetString("Standort_IhrAktuellerStandort"));
    public LocalizedString SpulenScannenText => new(() => LocalizationResourceManager.GetString("Standort_SpulenScannen"));

    private readonly IStandortService standortService;
    private readonly IAlertService alertService;

    public StandortPageViewModel(IStandortService standortService, IAlertService alertService, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Standort_Titel"));
        this.standortService = standortService;
        this.alertService = alertService;
    }

    [RelayCommand]
    async Task Appearing()
    {
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        ShowLoadingView = true;
        // The title is set in advance, so every failure below only sets ErrorMessage, except the
        // connection case, which replaces both.
        ErrorMessageTitle = Sprache.Standort_Error_StandortermittlungTitel;
        ErrorMessage = "";
        try
        {
            // The address comes from the reverse geocoding, which needs a connection.
            if (!ConnectionChecker.IsConnected)
            {
                ErrorMessageTitle = Sprache.Standort_Error_KeineInternetverbindung;
                ErrorMessage = Sprache.Standort_Error_KeineInternetverbindungText;
                return;
            }

            // As for the camera: after two refusals (one on iOS) the system no longer asks, so the settings are offered.
            if (GlobalData.StandortDenyCount >= 2 || (GlobalData.StandortDenyCount >= 1 && DeviceInfo.Platform == DevicePlatform.iOS))
            {
                // Example: with StandortDenyCount at 1 the dialog shows on iOS only, and at 2 on
                // every platform. The permission request below runs whatever the answer.
                if (await alertService.ShowConfirmationAsync(Sprache.Dialog_StandortBerechtigung_Titel, Sprache.Dialog_StandortBerechtigung_Erteilen, Sprache.Dialog_ZuDenEinstellungen, Sprache.Abbrechen))
                    AppInfo.ShowSettingsUI();
            }

            if (await standortService.CheckAndRequestLocationPermission() != PermissionStatus.Granted)
            {
                // Each refusal adds one and is saved at once, so a later visit sees the higher
                // count at the thresholds above.
                GlobalData.StandortDenyCount++;
                GlobalData.SaveProperties();
                ErrorMessage = Sprache.Standort_Error_StandortermittlungKeineBerechtigung;
                return;
            }
            // A grant resets the count to 0, which stops both the settings prompt and the
            // scanner's permission error.
            GlobalData.StandortDenyCount = 0;
            GlobalData.SaveProperties();

            // Standort changes only when UpdateLocation succeeds; on failure the previous text
            // stays.
            if (!await standortService.UpdateLocation())
            {
                ErrorMessage = Sprache.Standort_Error_StandortermittlungStandortNichtErmittelt;
                return;
            }
            Standort = standortService.GetStandortAsString();
        }
        catch (FeatureNotSupportedException)
        {
            // The disabled-service case below gets its own message, separate from this unsupported
            // case.
            ErrorMessage = Sprache.Standort_Error_StandortermittlungNichtUnterstuetzt;
        }
        catch (FeatureNotEnabledException)
        {
            ErrorMessage = Sprache.Standort_Error_StandortermittlungOrtungsdientausgeschaltet;
        }
        catch (Exception)
        {
            // Any other failure is reported as the position not being found.
            ErrorMessage = Sprache.Standort_Error_StandortermittlungStandortNichtErmittelt;
        }
        finally
        {
            ShowLoadingView = false;
            // Released on every path, so the next Appearing can run again.
            _exclusiveAction.Release();
        }
    }

    [RelayCommand]
    Task Scan() => NavigationService.GoToAsync("SpuleMultiScannenStandortPage");

    [RelayCommand]
    Task GoBack() => NavigationService.GoToAsync("///UebersichtPage");
}
