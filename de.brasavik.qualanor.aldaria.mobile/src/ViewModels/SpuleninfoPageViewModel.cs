/*
 * Loads what the drum info page shows for the Spulennummer received on navigation.
 * ApplyQueryAttributes sets Spulennummer. Appearing then reads the Seriennummer row and the
 * Artikel of its QUALANORType from the local database and, when connected, the drum's first
 * delivery from the remote Spulenlieferung table. HasSpulenlieferung follows Spulenlieferung
 * through NotifyPropertyChangedFor, and Verbrauchbuchen hands that delivery's fields to the
 * booking page.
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

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// Drum info: the drum's master data from the synced tables and, read online, its delivery to the user, from which
/// the consumption is booked.
/// </summary>
public partial class SpuleninfoPageViewModel : ViewModelBase, IQueryAttributable
{
    /// <summary>
    /// The type of the booking page's "item" parameter.
    /// </summary>
    public class SpuleninfoVerbrauchData
    {
    }

    [ObservableProperty]
    string spulennummer;

    [ObservableProperty]
    Seriennummer seriennummer;

    [ObservableProperty]
    Artikel artikel;

    /// <summary>
    /// Null when the drum is not delivered to the user or the service cannot be reached.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSpulenlieferung))]
    Spulenlieferung spulenlieferung;

    public bool HasSpulenlieferung => Spulenlieferung != null;

    public LocalizedString SpulenstammdatenText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Spulenstammdaten"));
    public LocalizedString NummerText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Nummer"));
    public LocalizedString TypText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Typ"));
    public LocalizedString KTGTypeText => new(() => LocalizationResourceManager.GetString("Spuleninfo_KTGTYPE"));
    public LocalizedString DurchmesserText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Durchmesser"));
    public LocalizedString SpulenstatusText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Spulenstatus"));
    public LocalizedString StatusText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Status"));
    public LocalizedString LieferdatumText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Lieferdatum"));
    public LocalizedString LieferscheinnummerText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Lieferscheinnummer"));
    public LocalizedString BstZeichenText => new(() => LocalizationResourceManager.GetString("Spuleninfo_BstZeichen"));
    public LocalizedString MaterialText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Material"));
    public LocalizedString LieferlaengeText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Lieferlaenge"));
    public LocalizedString RestlaengeText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Restlaenge"));
    public LocalizedString MaterialverbauchProjektText => new(() => LocalizationResourceManager.GetString("SpuleninfoVerbrauch_MaterialverbauchProjekt"));
    public LocalizedString VerbrauchbuchenText => new(() => LocalizationResourceManager.GetString("Spuleninfo_Verbrauchbuchen"));

    private readonly AppDbContext context;
    private readonly IHttpClientFactory httpClientFactory;

    public SpuleninfoPageViewModel(AppDbContext context, IHttpClientFactory httpClientFactory, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Spuleninfo_Titel"));
        this.context = context;
        this.httpClientFactory = httpClientFactory;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("spulennummer", out var value))
        {
            // A value that is not a string sets Spulennummer to null.
            Spulennummer = value as string;
        }
    }

    /// <summary>
    /// Also runs when the booking page returns, so the remaining length is read again.
    /// </summary>
    [RelayCommand]
    async Task Appearing()
    {
        // A second Appearing while a load is running returns at once and leaves the loading view
        // to the first.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        ShowLoadingView = true;
        try
        {
            // One copy of the number serves both the local lookup and the remote filter.
            var nummer = Spulennummer;
            Seriennummer = await context.FindSeriennummerAsync(nummer);
            // Without a Seriennummer row, Artikel is cleared rather than kept from an earlier
            // drum; otherwise it is the first Artikel with the same QUALANORType.
            Artikel = Seriennummer == null ? null : await context.Artikel.FirstOrDefaultAsync(x => x.QUALANORType == Seriennummer.QUALANORType);
            // Cleared before the connection check, so when offline, or when the remote read
            // throws, no delivery is shown and HasSpulenlieferung turns false.
            Spulenlieferung = null;
            if (ConnectionChecker.IsConnected)
            {
                // The service sends only the deliveries of the user.
                var lieferungen = await RemoteTableClientHelper.GetClient<Spulenlieferung>(httpClientFactory).Where(x => x.Spulennummer == nummer).ToListAsync();
                // Only the first returned delivery is used; with none, Spulenlieferung stays null.
                Spulenlieferung = lieferungen.FirstOrDefault();
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Runs on every path, so the loading view is hidden and the gate is freed for the next
            // Appearing.
            ShowLoadingView = false;
            _exclusiveAction.Release();
        }
    }

    /// <summary>
    /// Each field of the current delivery goes under its own key, so the booking page receives
    /// values rather than the delivery object.
    /// </summary>
    [RelayCommand]
    Task Verbrauchbuchen() => NavigationService.GoToAsync(nameof(Views.SpuleninfoVerbrauchPage), new Dictionary<string, object>
    {
        { "material", Spulenlieferung.Material },
        { "materialIndbez", Spulenlieferung.MaterialIndBez },
        { "lieferlaenge", Spulenlieferung.Lieferlaenge },
        { "restlaenge", Spulenlieferung.Restlaenge },
        { "projekt_ID", Spulenlieferung.Projekt_ID },
        { "projektbezeichnung", Spulenlieferung.Projektbezeichnung },
        { "bewegungsnummer", Spulenlieferung.Bewegungsnummer },
        { "spulennummer", Spulenlieferung.Spulennummer },
    });
}
