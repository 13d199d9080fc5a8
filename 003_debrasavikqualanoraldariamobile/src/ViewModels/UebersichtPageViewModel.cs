using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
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
    public Shadow Shadow { get; }
    public double BorderWidth { get; }
}

public partial class UebersichtPageViewModel : ViewModelBase
{
    [ObservableProperty]
    bool showLadehinweis;

    public ObservableRangeCollection<UebersichtItem> Items { get; } = [];

    public LocalizedString LadehinweisText => new(() => LocalizationResourceManager.GetString("Login_Ladezeit_Hinweis"));

    public UebersichtPageViewModel(NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Uebersicht_Titel"));
    }

    /// <summary>
    /// The tiles follow the rights as the shell's tabs do, and are rebuilt on every appearance.
    /// </summary>
    [RelayCommand]
    void Appearing()
    {
        var spulenstammdaten = AppShellViewModel.HatRecht(GlobalData, AppShellViewModel.RechtSpulenstammdaten);
        var items = new List<UebersichtItem> { new("SpuleManuellPage", "ic_barcode_w.png", "Uebersicht_SpulescannenTitel", "Uebersicht_SpulescannenText") };
        if (spulenstammdaten)
            items.Add(new("SpuleManuellPage", "ic_material_w.png", "Uebersicht_MaterialverbrauchbuchenTitel", "Uebersicht_MaterialverbrauchbuchenText"));
        if (AppShellViewModel.HatRecht(GlobalData, AppShellViewModel.RechtFreimeldung))
            items.Add(GlobalData.FreimeldungSpulen == null
                ? new("FreimeldungErfassenPage", "ic_delivery_truck_w.png", "Uebersicht_JetztFreimeldenTitel", "Uebersicht_JetztFreimeldenText")
                : new("FreimeldungErfassenPage", "ic_delivery_truck_w.png", "Uebersicht_FreimeldungFortsetzenTitel", "Uebersicht_FreimeldungFortsetzenText") { Bubble = GlobalData.FreimeldungSpulen.Sum(x => x.Menge).ToString() });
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

    [RelayCommand]
    Task ItemSelected(object obj)
        => obj is Syncfusion.Maui.ListView.ItemTappedEventArgs { DataItem: UebersichtItem item } ? NavigationService.SelectTabAsync(item.Route) : Task.CompletedTask;
}
