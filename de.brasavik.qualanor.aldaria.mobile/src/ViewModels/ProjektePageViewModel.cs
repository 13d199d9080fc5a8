/*
 * Lists the project configurations read from the remote table, sorted by Bezeichnung. The list is
 * read again on every Appearing and on pull-to-refresh, through the same LoadAsync. Tapping a row
 * passes that configuration as "projekt" to the details page, which takes it in through
 * ApplyQueryAttributes.
 */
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
/// The user's projects, read online; a tap opens the project's details.
/// </summary>
public partial class ProjektePageViewModel : ViewModelBase
{
    [ObservableProperty]
    bool isRefreshing;

    public ObservableRangeCollection<ProjektKonfiguration> ProjektItems { get; } = [];

    private readonly IHttpClientFactory httpClientFactory;

    public ProjektePageViewModel(IHttpClientFactory httpClientFactory, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Projekte_Titel"));
        this.httpClientFactory = httpClientFactory;
    }

    [RelayCommand]
    Task Appearing() => LoadAsync();

    /// <summary>
    /// Pull to refresh; the refresh view's spinner stops when the list is read.
    /// </summary>
    [RelayCommand]
    async Task Refresh()
    {
        await LoadAsync();
        // LoadAsync catches its own errors, so the spinner is stopped even when loading failed.
        IsRefreshing = false;
    }

    private async Task LoadAsync()
    {
        ErrorMessageTitle = "";
        ErrorMessage = "";
        // Offline, the list keeps whatever it showed before.
        if (!ConnectionChecker.IsConnected)
        {
            ErrorMessageTitle = Sprache.Projekte_Error_KeineInternetverbindung;
            ErrorMessage = Sprache.Projekte_Error_KeineInternetverbindungText;
            return;
        }
        try
        {
            // The service sends only the user's own projects.
            var projekte = await RemoteTableClientHelper.GetClient<ProjektKonfiguration>(httpClientFactory).ToListAsync();
            // Replacing the whole list means a refresh never duplicates rows.
            ProjektItems.ReplaceRange(projekte.OrderBy(x => x.Bezeichnung));
        }
        catch (Exception)
        {
            ErrorMessageTitle = Sprache.Projekte_Error_UnerwarteterFehler;
            ErrorMessage = Sprache.Projekte_Error_UnerwarteterFehlerText;
        }
    }

    /// <summary>
    /// Taps whose argument or data item is of another type do nothing.
    /// </summary>
    [RelayCommand]
    Task ItemTapped(object obj)
        => obj is Syncfusion.Maui.ListView.ItemTappedEventArgs { DataItem: ProjektKonfiguration projekt }
            ? NavigationService.GoToAsync("ProjekteDetailsPage", new Dictionary<string, object> { { "projekt", projekt } })
            : Task.CompletedTask;

    [RelayCommand]
    Task GoBack() => NavigationService.GoToAsync("///UebersichtPage");
}
