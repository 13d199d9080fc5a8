/*
 * Looks up a scanned drum number among the synced Seriennummer rows and opens the drum info page
 * when a row is found. Scan is gated by _exclusiveAction, so only one lookup and navigation runs
 * at a time. A missing row or any failure is reported through the error properties, and Appearing
 * clears a message left from earlier.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using Microsoft.EntityFrameworkCore;
using qualanor.aldariaMaui.Services;
using ZXing.Net.Maui;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// Drum tab, scanner: a scanned drum number in a range of a synced Seriennummer row opens the drum's info.
/// </summary>
public partial class SpuleScannenPageViewModel : ViewModelBase
{
    [ObservableProperty]
    bool isTorchOn;

    public LocalizedString SpuleScannenText => new(() => LocalizationResourceManager.GetString("SpuleScannen_Spulescannen"));
    public LocalizedString BitteSpuleScannenText => new(() => LocalizationResourceManager.GetString("SpuleScannen_BitteSpuleScannen"));
    public LocalizedString ManuelleEingabeText => new(() => LocalizationResourceManager.GetString("SpuleScannen_ManuelleEingabe"));
    public LocalizedString AbbrechenText => new(() => LocalizationResourceManager.GetString("Abbrechen"));

    private readonly AppDbContext context;

    public SpuleScannenPageViewModel(AppDbContext context, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("SpuleScannen_Titel"));
        this.context = context;
    }

    [RelayCommand]
    void Appearing()
    {
        ErrorMessageTitle = "";
        ErrorMessage = "";
    }

    [RelayCommand]
    void Disappearing() => IsTorchOn = false;

    [RelayCommand]
    void ToggleTorch() => IsTorchOn = !IsTorchOn;

    /// <summary>
    /// Goes back one level rather than opening a page of its own.
    /// </summary>
    [RelayCommand]
    Task ManuelleEingabeClicked() => NavigationService.GoToAsync("..");

    /// <summary>
    /// The "///" prefix makes this an absolute Shell route, so the navigation stack is replaced by
    /// the overview.
    /// </summary>
    [RelayCommand]
    Task AbbrechenClicked() => NavigationService.GoToAsync("///UebersichtPage");

    [RelayCommand]
    async Task Scan(BarcodeResult result)
    {
        // A barcode event arriving while one is being handled returns at once, because
        // WaitAsync(0) does not wait.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            ErrorMessageTitle = "";
            ErrorMessage = "";
            // A missing barcode value becomes an empty string and goes to the lookup like any
            // other number; no digit check runs first.
            var nummer = result?.Value?.Trim() ?? "";
            var seriennummer = await context.FindSeriennummerAsync(nummer);
            if (seriennummer == null)
            {
                ErrorMessageTitle = Sprache.SpuleScannen_Error_UngueltigeSpuleTitel;
                ErrorMessage = Sprache.SpuleScannen_Error_UngueltigeSpuleText;
                return;
            }

            // Passes the trimmed number, not the Seriennummer row, so the info page reads the drum
            // again itself.
            await NavigationService.OpenSpuleninfoPage(new Dictionary<string, object> { { "spulennummer", nummer } });
        }
        catch (Exception)
        {
            ErrorMessageTitle = Sprache.SpuleScannen_Error_UnerwarteterFehlerTitel;
            ErrorMessage = Sprache.SpuleScannen_Error_UnerwarteterFehlerText;
        }
        finally
        {
            // Released on every path, including after navigation or a failed lookup.
            _exclusiveAction.Release();
        }
    }
}
