/*
 * Validates scanned drum numbers and collects them into one of two shared lists in GlobalData,
 * chosen by the page value that arrives on navigation. ApplyQueryAttributes sets page and projekt
 * before any scan, and Scan reads both. A number must be all digits and found by
 * FindSeriennummerAsync. After that, the Freimeldung path checks only for duplicates, while the
 * project path also needs a connection and an answer from IstImProjektAsync. Each accepted drum is
 * saved through GlobalData.SaveProperties and counted in AnzahlSpulen, and every failure is
 * reported through ErrorMessageTitle and ErrorMessage rather than thrown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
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
/// Scans several drums one after the other. The navigation parameter "page" says whose list they go to:
/// PageEnum.Freimeldung adds them to GlobalData.FreimeldungSpulen, PageEnum.Projekte to GlobalData.ProjekteSpulen,
/// which the project details send to the service for the project passed as "projekt".
/// </summary>
public partial class SpuleMultiScannenPageViewModel : ViewModelBase, IQueryAttributable
{
    [ObservableProperty]
    bool isTorchOn;

    /// <summary>
    /// Drums taken over since the scanner was opened.
    /// </summary>
    [ObservableProperty]
    int anzahlSpulen;

    public LocalizedString GescannteSpulenText => new(() => LocalizationResourceManager.GetString("SpuleMultiScannen_GescannteSpulen"));
    public LocalizedString ManuelleEingabeText => new(() => LocalizationResourceManager.GetString("SpuleMultiScannen_ManuelleEingabe"));
    public LocalizedString FertigText => new(() => LocalizationResourceManager.GetString("SpuleMultiScannen_Fertig"));

    /// <summary>
    /// Any value other than PageEnum.Freimeldung, including the enum's default when no "page" key
    /// arrives, sends scans down the project path.
    /// </summary>
    private PageEnum page;
    /// <summary>
    /// Null unless a ProjektKonfiguration arrives as "projekt"; the project path reads its
    /// Kundennummer and Item_ID.
    /// </summary>
    private ProjektKonfiguration projekt;
    private readonly AppDbContext context;
    private readonly IHttpClientFactory httpClientFactory;

    public SpuleMultiScannenPageViewModel(AppDbContext context, IHttpClientFactory httpClientFactory, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        this.context = context;
        this.httpClientFactory = httpClientFactory;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Each key is optional, and a missing key leaves its field at its current value.
        if (query.TryGetValue("page", out var p))
            page = (PageEnum)p;
        if (query.TryGetValue("projekt", out var k))
            projekt = k as ProjektKonfiguration;
    }

    [RelayCommand]
    void Appearing()
    {
        // Clears a message left from an earlier visit, so the scanner opens without one.
        ErrorMessageTitle = "";
        ErrorMessage = "";
    }

    [RelayCommand]
    void Disappearing() => IsTorchOn = false;

    [RelayCommand]
    void ToggleTorch() => IsTorchOn = !IsTorchOn;

    /// <summary>
    /// The barcode must be a drum number within a synced Seriennummer range. For a project the drum must also be
    /// one of the user's deliveries for the project's customer, read online.
    /// </summary>
    [RelayCommand]
    async Task Scan(BarcodeResult barcode)
    {
        // Clearing first means any message shown belongs to the latest barcode only.
        ErrorMessageTitle = "";
        ErrorMessage = "";
        // Trimming makes " 0123 " and "0123" the same number for the lookup and for both duplicate
        // checks.
        var nummer = barcode?.Value?.Trim();
        if (string.IsNullOrEmpty(nummer))
        {
            ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_UnerwarteterFehlerTitel;
            ErrorMessage = Sprache.SpuleMultiScannen_Error_UnerwarteterFehlerBarcode;
            return;
        }
        try
        {
            // A number with any non-digit, e.g. "12A4", skips the database and counts as invalid,
            // just like a number with no Seriennummer row; the empty case already returned above.
            var seriennummer = nummer.All(char.IsDigit) ? await context.FindSeriennummerAsync(nummer) : null;
            if (seriennummer == null)
            {
                ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_KeineGueltigeSpuleTitel;
                ErrorMessage = Sprache.SpuleMultiScannen_Error_KeineGueltigeSpuleText;
                return;
            }

            if (page == PageEnum.Freimeldung)
            {
                // The duplicate test runs against everything already in the list, including drums
                // from earlier visits, because the list lives in GlobalData.
                if (GlobalData.FreimeldungSpulen?.Any(x => x.Spulennummer == nummer) == true)
                {
                    ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_SpulebereitserfasstTitel;
                    ErrorMessage = Sprache.SpuleMultiScannen_Error_SpulebereitserfasstFreimeldung;
                    return;
                }
                // The list is created on first use; the overview treats a null list as no
                // Freimeldung in progress, so from here on it shows the continue tile.
                GlobalData.FreimeldungSpulen ??= [];
                GlobalData.FreimeldungSpulen.Add(new FreimeldungSpule { Spulennummer = nummer, QUALANORType = seriennummer.QUALANORType, Menge = 1 });
            }
            else
            {
                // The local duplicate test comes before the connection check, so a repeat is
                // reported even when offline.
                if (GlobalData.ProjekteSpulen?.Contains(nummer) == true)
                {
                    ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_SpulebereitserfasstTitel;
                    ErrorMessage = Sprache.SpuleMultiScannen_Error_SpulebereitserfasstProjekt;
                    return;
                }
                if (!ConnectionChecker.IsConnected)
                {
                    ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_KeineInternetverbindungTitel;
                    ErrorMessage = Sprache.SpuleMultiScannen_Error_KeineInternetverbindungText;
                    return;
                }
                // Null means no delivery of this drum belongs to the project's customer, true
                // means a delivery already carries this project, and false lets the drum be added.
                var imProjekt = await IstImProjektAsync(httpClientFactory, projekt, nummer);
                if (imProjekt == null)
                {
                    ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_KeineRechteTitel;
                    ErrorMessage = Sprache.SpuleMultiScannen_Error_KeineRechteText;
                    return;
                }
                if (imProjekt == true)
                {
                    ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_SpulebereitserfasstTitel;
                    ErrorMessage = Sprache.SpuleMultiScannen_Error_SpulebereitserfasstProjekt;
                    return;
                }
                GlobalData.ProjekteSpulen ??= [];
                GlobalData.ProjekteSpulen.Add(nummer);
            }
            // Reached only by a drum accepted on either path.
            GlobalData.SaveProperties();
            AnzahlSpulen++;
        }
        catch (Exception)
        {
            // Any failure in the lookup, the online read or saving ends here; a drum added to the
            // list before SaveProperties threw stays in it.
            ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_UnerwarteterFehlerTitel;
            ErrorMessage = Sprache.SpuleMultiScannen_Error_UnerwarteterFehlerText;
        }
    }

    /// <summary>
    /// Reads the drum's deliveries online: null when none is for the project's customer, else whether the drum is
    /// already on the project.
    /// </summary>
    internal static async Task<bool?> IstImProjektAsync(IHttpClientFactory httpClientFactory, ProjektKonfiguration projekt, string nummer)
    {
        // The remote query filters by Spulennummer, and the one result set drives both answers
        // below.
        var lieferungen = await RemoteTableClientHelper.GetClient<Spulenlieferung>(httpClientFactory).Where(x => x.Spulennummer == nummer).ToListAsync();
        if (!lieferungen.Any(x => x.Kundennummer == projekt?.Kundennummer))
            return null;
        // The second test spans all deliveries of the drum, not only those of the customer.
        // Example: a Projekt_ID that prints as "ABC-1" matches an Item_ID of "abc-1", because both
        // are compared as text ignoring case.
        return lieferungen.Any(x => string.Equals(x.Projekt_ID?.ToString(), projekt.Item_ID, StringComparison.OrdinalIgnoreCase));
    }

    [RelayCommand]
    Task ManuelleEingabe() => NavigationService.GoToAsync("SpuleMultiManuellPage", new Dictionary<string, object> { { "page", page }, { "projekt", projekt } });

    [RelayCommand]
    Task Fertig() => NavigationService.GoToAsync("..");

    /// <summary>
    /// For a project the drums scanned but not yet sent are dropped; captured Freimeldung drums stay in its list.
    /// </summary>
    [RelayCommand]
    Task Cancel()
    {
        if (page == PageEnum.Projekte)
        {
            GlobalData.ProjekteSpulen = null;
            GlobalData.SaveProperties();
        }
        return NavigationService.GoToAsync("..");
    }
}
