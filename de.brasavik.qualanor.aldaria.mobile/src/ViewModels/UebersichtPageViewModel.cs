/*
 * Builds the overview tiles from the user's rights and the offline queue, and either opens a
 * tile's tab or sends the queued data. Appearing reads which entity types are waiting in
 * DatasyncOperationsQueue. It adds a tile without a Route when FreimeldungMessage or
 * MaterialverbrauchMessage rows wait, then adds tiles by right. ItemSelected sends a tap on that
 * routeless tile to UebertragenAsync and any other tap to SelectTabAsync. UebertragenAsync pushes
 * both message types under the loading hint and calls Appearing again, so the tiles match what is
 * still queued.
 */
using CommunityToolkit.Datasync.Client.Offline;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// One tile of the overview; a tap opens the tab of its Route.
/// </summary>
public class UebersichtItem
{
    /// <summary>
    /// Title and Text are read once from their keys here, so an existing tile keeps its wording
    /// until Appearing builds new tiles.
    /// </summary>
    public UebersichtItem(string route, string icon, string titleKey, string textKey)
    {
        Route = route;
        Icon = icon;
        Title = LocalizationResourceManager.GetString(titleKey);
        Text = LocalizationResourceManager.GetString(textKey);
        // Below Android 9 a gray outline replaces the shadow, as on the cards of the pages.
        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version < Version.Parse("9.0"))
            BorderWidth = 1;
        else
            Shadow = new Shadow { Brush = Colors.Black, Offset = new Point(2, 2), Radius = 6, Opacity = 0.3f };
    }

    public string Route { get; }
    public string Icon { get; }
    public string Title { get; }
    public string Text { get; }
    /// <summary>
    /// Count shown beside the tile, e.g. the drums of an unfinished Freimeldung.
    /// </summary>
    public string Bubble { get; init; }
    /// <summary>
    /// Example: on Android 8.1, Shadow stays null and BorderWidth is 1; on Android 9.0 or any other
    /// platform, BorderWidth stays 0 and the shadow is set.
    /// </summary>
    public Shadow Shadow { get; }
    public double BorderWidth { get; }
}

public partial class UebersichtPageViewModel : ViewModelBase
{
    [ObservableProperty]
    bool showLadehinweis;

    /// <summary>
    /// ReplaceRange swaps all tiles in one step on each Appearing.
    /// </summary>
    public ObservableRangeCollection<UebersichtItem> Items { get; } = [];

    public LocalizedString LadehinweisText => new(() => LocalizationResourceManager.GetString("Login_Ladezeit_Hinweis"));

    private readonly AppDbContext context;
    private readonly IAlertService alertService;

    public UebersichtPageViewModel(AppDbContext context, IAlertService alertService, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Uebersicht_Titel"));
        this.context = context;
        this.alertService = alertService;
    }

    /// <summary>
    /// The tiles follow the rights as the shell's tabs do, and are rebuilt on every appearance. Freimeldungen and
    /// consumptions still in the offline queue put a tile without a Route first; a tap on it sends them.
    /// </summary>
    [RelayCommand]
    void Appearing()
    {
        // Computed once and reused by the consumption, projects and location tiles.
        var spulenstammdaten = AppShellViewModel.HatRecht(GlobalData, AppShellViewModel.RechtSpulenstammdaten);
        // Only the distinct entity type names are read, and queued rows of any other type produce
        // no tile.
        var wartend = context.DatasyncOperationsQueue.Select(x => x.EntityType).Distinct().ToList();
        var freimeldungen = wartend.Contains(typeof(FreimeldungMessage).FullName);
        var materialverbrauch = wartend.Contains(typeof(MaterialverbrauchMessage).FullName);
        var items = new List<UebersichtItem>();
        // Example: queued Freimeldungen alone give the tile with the Freimeldungen text, while
        // both types give the combined text.
        if (freimeldungen || materialverbrauch)
            items.Add(new(null, "ic_information_w.png", "Uebersicht_NichtUebermittelteDatenTitel", freimeldungen && materialverbrauch ? "Uebersicht_NichtUebermittelteDatenFreimeldungenMaterialverbrauchText"
                : freimeldungen ? "Uebersicht_NichtUebermittelteDatenFreimeldungenText" : "Uebersicht_NichtUebermittelteDatenMaterialverbrauchText"));
        // This tile is present for every user, whatever the rights.
        items.Add(new("SpuleManuellPage", "ic_barcode_w.png", "Uebersicht_SpulescannenTitel", "Uebersicht_SpulescannenText"));
        // Consumption booking opens the same route as drum scanning.
        if (spulenstammdaten)
            items.Add(new("SpuleManuellPage", "ic_material_w.png", "Uebersicht_MaterialverbrauchbuchenTitel", "Uebersicht_MaterialverbrauchbuchenText"));
        // A non-null FreimeldungSpulen, even an empty one, switches to the continue tile. Its
        // bubble is the sum of Menge, e.g. three drums of Menge 1 show "3".
        if (AppShellViewModel.HatRecht(GlobalData, AppShellViewModel.RechtFreimeldung))
            items.Add(GlobalData.FreimeldungSpulen == null
                ? new("FreimeldungErfassenPage", "ic_delivery_truck_w.png", "Uebersicht_JetztFreimeldenTitel", "Uebersicht_JetztFreimeldenText")
                : new("FreimeldungErfassenPage", "ic_delivery_truck_w.png", "Uebersicht_FreimeldungFortsetzenTitel", "Uebersicht_FreimeldungFortsetzenText") { Bubble = GlobalData.FreimeldungSpulen.Sum(x => x.Menge).ToString() });
        // Projects need the drum master data right plus at least one of the two project rights.
        if (spulenstammdaten && (AppShellViewModel.HatRecht(GlobalData, AppShellViewModel.RechtProjektadministration) || AppShellViewModel.HatRecht(GlobalData, AppShellViewModel.RechtProjektverwaltung)))
            items.Add(new("ProjektePage", "ic_folder_w.png", "Uebersicht_ProjekteTitel", "Uebersicht_ProjekteText"));
        if (spulenstammdaten)
            items.Add(new("StandortPage", "ic_location_pin_w.png", "Uebersicht_SpulenstandorteaktualisierenTitel", "Uebersicht_SpulenstandorteaktualisierenText"));
        Items.ReplaceRange(items);
    }

    /// <summary>
    /// Leaving the page ends the loading hint.
    /// </summary>
    [RelayCommand]
    void Disappearing() => ShowLadehinweis = false;

    /// <summary>
    /// Only a tapped UebersichtItem acts, and any other argument completes at once. A null Route
    /// marks the pending-data tile.
    /// </summary>
    [RelayCommand]
    Task ItemSelected(object obj)
        => obj is Syncfusion.Maui.ListView.ItemTappedEventArgs { DataItem: UebersichtItem item } ? (item.Route == null ? UebertragenAsync() : NavigationService.SelectTabAsync(item.Route)) : Task.CompletedTask;

    /// <summary>
    /// Pushes the waiting Freimeldungen and consumptions under the loading hint; a refused one stays queued and keeps the tile.
    /// </summary>
    async Task UebertragenAsync()
    {
        // The connection check comes before the gate, so this alert can show even while a push is
        // running.
        if (!ConnectionChecker.IsConnected)
        {
            await alertService.ShowAlertAsync(Sprache.Dialog_KeineInternetverbindung_Titel, Sprache.Uebersicht_InternetErforderlich, Sprache.OK);
            return;
        }
        // A second tap during a push returns at once.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        ShowLadehinweis = true;
        try
        {
            // Only these two message types are pushed, and other queued operations are left in
            // place.
            var result = await context.PushAsync([typeof(FreimeldungMessage), typeof(MaterialverbrauchMessage)]);
            // Rebuilds the tiles before the alert, so the pending tile disappears once nothing of
            // either type remains queued.
            Appearing();
            // On failure the alert shows the reason phrase of the first failed request.
            if (result.IsSuccessful)
                await alertService.ShowAlertAsync(Sprache.Uebersicht_DatenErfolgreichUebertragenTitel, Sprache.Uebersicht_DatenErfolgreichUebertragenText, Sprache.OK);
            else
                await alertService.ShowAlertAsync(Sprache.Uebersicht_NichtUebermittelteDatenTitel, result.FailedRequests.Values.FirstOrDefault()?.ReasonPhrase, Sprache.OK);
        }
        finally
        {
            // An exception from PushAsync propagates only after this block has cleared the hint
            // and released the gate.
            ShowLadehinweis = false;
            _exclusiveAction.Release();
        }
    }
}
