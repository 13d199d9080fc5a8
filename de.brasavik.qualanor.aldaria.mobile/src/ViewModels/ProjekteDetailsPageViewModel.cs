/*
 * Shows one project handed over by navigation, with its drums, both read from the remote tables
 * while online. ApplyQueryAttributes stores the project configuration and clears Projekt when a
 * different one arrives, so the next Appearing reloads. Appearing and ItemDelete share the
 * _exclusiveAction gate, and Appearing also sends any drum numbers the scanner left in GlobalData.
 * The whole sorted drum list is kept in alleSpulen, while ProjektSpulen shows it in pages of 20
 * that LoadMore extends. Adding and deleting drums go through SendenAsync, and the lists change
 * only when it reports a successful push.
 */
using CommunityToolkit.Datasync.Client.Offline;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using Newtonsoft.Json;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// A project's master data and drums, read online. Drums are added by scanning (the scanner collects them in
/// GlobalData.ProjekteSpulen, sent here as a ProjektSpuleAddMessage) and removed after a confirmation
/// (ProjektSpuleDeleteMessage); both are saved in the offline store and pushed.
/// </summary>
public partial class ProjekteDetailsPageViewModel : ViewModelBase, IQueryAttributable
{
    /// <summary>
    /// Drums shown at first and added by each load-more.
    /// </summary>
    private const int Seitengroesse = 20;

    [ObservableProperty]
    bool isLazyLoading;

    [ObservableProperty]
    Projekt projekt;

    [ObservableProperty]
    string projektleiter;

    /// <summary>
    /// Holds the visible part of alleSpulen, using the same instances. LadenAsync replaces it with
    /// the first page, LoadMore appends the next slice, and new drums are appended to both lists.
    /// </summary>
    public ObservableRangeCollection<ProjektSpule> ProjektSpulen { get; } = [];

    public LocalizedString ProjektstammdatenText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_Projektstammdaten"));
    public LocalizedString NummerText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_Nummer"));
    public LocalizedString BezeichnungText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_Bezeichnung"));
    public LocalizedString AuftraggeberText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_Auftraggeber"));
    public LocalizedString ProjektleiterText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_Projektleiter"));
    public LocalizedString SpulenText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_Spulen"));
    public LocalizedString SpulenHinzufuegenText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_SpulenHinzufuegen"));
    public LocalizedString LLText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_LL"));
    public LocalizedString RLText => new(() => LocalizationResourceManager.GetString("ProjekteDetails_RL"));

    /// <summary>
    /// Comes from the "projekt" query entry. Its Item_ID is parsed as the project Guid and its
    /// Kundennummer selects the deliveries. It is passed on to the scanner page.
    /// </summary>
    private ProjektKonfiguration projektKonfiguration;
    /// <summary>
    /// Holds every drum of the project, sorted by Spulennummer when loaded. KannMehrLaden compares
    /// its count with the number of drums shown.
    /// </summary>
    private List<ProjektSpule> alleSpulen = [];
    private readonly AppDbContext context;
    private readonly IAlertService alertService;
    private readonly IHttpClientFactory httpClientFactory;

    public ProjekteDetailsPageViewModel(AppDbContext context, IAlertService alertService, IHttpClientFactory httpClientFactory, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("ProjekteDetails_Titel"));
        this.context = context;
        this.alertService = alertService;
        this.httpClientFactory = httpClientFactory;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Passing the same configuration again leaves Projekt loaded, so Appearing skips the
        // reload. Any configuration that differs by != clears Projekt, which makes the next
        // Appearing call LadenAsync for it.
        if (query.TryGetValue("projekt", out var p) && p is ProjektKonfiguration konfiguration && konfiguration != projektKonfiguration)
        {
            projektKonfiguration = konfiguration;
            Projekt = null;
        }
    }

    /// <summary>
    /// Reads the project once; coming back from the scanner sends the drums scanned there.
    /// </summary>
    [RelayCommand]
    async Task Appearing()
    {
        // WaitAsync(0) does not wait. While ItemDelete or another Appearing holds the gate, this
        // call returns at once and is dropped rather than queued.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            if (Projekt == null)
                await LadenAsync();
            // If loading failed or was skipped offline, Projekt is null and the scanned numbers
            // stay in GlobalData until a later Appearing loads the project.
            if (Projekt != null && GlobalData.ProjekteSpulen?.Count > 0)
                await SpulenHinzufuegenAsync();
        }
        finally
        {
            _exclusiveAction.Release();
        }
    }

    private async Task LadenAsync()
    {
        ErrorMessageTitle = "";
        ErrorMessage = "";
        // Offline, nothing is read and Projekt stays null, so the next Appearing tries again.
        if (!ConnectionChecker.IsConnected)
        {
            ErrorMessageTitle = Sprache.ProjekteDetails_Error_InternetverbindungTitel;
            ErrorMessage = Sprache.ProjekteDetails_Error_InternetverbindungAnzeigen + " " + Sprache.ProjekteDetails_Error_InternetverbindungHerstellen;
            return;
        }
        ShowLoadingView = true;
        try
        {
            // A malformed Item_ID throws here and ends in the catch with the unexpected error
            // texts.
            var id = Guid.Parse(projektKonfiguration.Item_ID);
            var projekte = await RemoteTableClientHelper.GetClient<Projekt>(httpClientFactory).Where(x => x.Item_ID == id).ToListAsync();
            // The drums are sorted by drum number before paging, so each page continues the order
            // of the previous one.
            alleSpulen = (await RemoteTableClientHelper.GetClient<ProjektSpule>(httpClientFactory).Where(x => x.Projekt_ID == id).ToListAsync())
                .OrderBy(x => x.Spulennummer).ToList();
            // If no row matches the id, Projekt stays null. The leader then becomes " " before
            // Trim and "" after it.
            Projekt = projekte.FirstOrDefault();
            Projektleiter = $"{Projekt?.ProjektleiterVorname} {Projekt?.ProjektleiterNachname}".Trim();
            // Shows only the first Seitengroesse drums. For example, with 45 drums, 20 are shown.
            ProjektSpulen.ReplaceRange(alleSpulen.Take(Seitengroesse));
            // The command state has to be re-evaluated here, otherwise the load-more control would
            // stay disabled after a fresh load.
            LoadMoreCommand.NotifyCanExecuteChanged();
        }
        catch (Exception)
        {
            ErrorMessageTitle = Sprache.ProjekteDetails_Error_UnerwarteterFehler;
            ErrorMessage = Sprache.ProjekteDetails_Error_UnerwarteterFehlerLadenProjekt;
        }
        finally
        {
            ShowLoadingView = false;
        }
    }

    private bool KannMehrLaden() => ProjektSpulen.Count < alleSpulen.Count;

    [RelayCommand(CanExecute = nameof(KannMehrLaden))]
    void LoadMore()
    {
        IsLazyLoading = true;
        // Skipping the shown count continues where the list ends. With 45 drums this goes 20, then
        // 40, then 45, after which KannMehrLaden is false.
        ProjektSpulen.AddRange(alleSpulen.Skip(ProjektSpulen.Count).Take(Seitengroesse));
        IsLazyLoading = false;
        LoadMoreCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    async Task SpulenHinzufuegen()
    {
        if (Projekt == null)
            return;
        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
        if (status != PermissionStatus.Granted)
            status = await Permissions.RequestAsync<Permissions.Camera>();
        if (status != PermissionStatus.Granted)
            return;
        // Clearing the list first means the scanner starts empty, and the following Appearing
        // sends only the numbers collected in this round.
        GlobalData.ProjekteSpulen = null;
        // "page" tells the scanner which GlobalData list to fill. "projekt" lets it check drums
        // against this project.
        await NavigationService.GoToAsync("SpuleMultiScannenPage", new Dictionary<string, object> { { "page", PageEnum.Projekte }, { "projekt", projektKonfiguration } });
    }

    /// <summary>
    /// Sends the scanned drums; the service adds those of the project's customer. They are shown with the data of the
    /// user's deliveries.
    /// </summary>
    private async Task SpulenHinzufuegenAsync()
    {
        ErrorMessageTitle = "";
        ErrorMessage = "";
        // The list is captured here because GlobalData.ProjekteSpulen is set to null below, and
        // the filter further on still needs the numbers.
        var spulennummern = GlobalData.ProjekteSpulen;
        var message = new ProjektSpuleAddMessage(Guid.NewGuid()) { Projekt_ID = Projekt.Item_ID.Value, Spulennummern = JsonConvert.SerializeObject(spulennummern) };
        var gesendet = await SendenAsync(message, context.ProjektSpuleAddMessage);
        // The list is cleared even when the push did not succeed, so a later Appearing does not
        // create the same message a second time.
        GlobalData.ProjekteSpulen = null;
        GlobalData.SaveProperties();
        if (!gesendet)
            return;
        try
        {
            var lieferungen = await RemoteTableClientHelper.GetClient<Spulenlieferung>(httpClientFactory).Where(x => x.Kundennummer == projektKonfiguration.Kundennummer).ToListAsync();
            // Keeps deliveries whose drum was scanned and is not yet listed. For example, if A and
            // B were scanned and A is already shown, only B is added. Scanned numbers with no
            // delivery of this customer are not shown.
            var neu = lieferungen.Where(x => spulennummern.Contains(x.Spulennummer) && !alleSpulen.Any(y => y.Spulennummer == x.Spulennummer))
                .Select(x => new ProjektSpule { Spulennummer = x.Spulennummer, Bewegungsnummer = x.Bewegungsnummer, Lieferlaenge = x.Lieferlaenge, Restlaenge = x.Restlaenge, LaengeEinheit = x.LaengeEinheit, Material = x.Material, MaterialIndBez = x.MaterialIndBez, Projekt_ID = Projekt.Item_ID })
                .ToList();
            alleSpulen.AddRange(neu);
            ProjektSpulen.AddRange(neu);
        }
        catch (Exception)
        {
            ErrorMessageTitle = Sprache.ProjekteDetails_Error_UnerwarteterFehler;
            ErrorMessage = Sprache.ProjekteDetails_Error_UnerwarteterFehlerLadenProjekt;
        }
    }

    [RelayCommand]
    async Task ItemDelete(ProjektSpule spule)
    {
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            ErrorMessageTitle = "";
            ErrorMessage = "";
            if (!await alertService.ShowConfirmationAsync(Sprache.ProjekteDetails_Spuleloeschen, Sprache.ProjekteDetails_SpuleloeschenText, Sprache.Ja, Sprache.Nein))
                return;
            var message = new ProjektSpuleDeleteMessage(Guid.NewGuid()) { Spulennummer = spule.Spulennummer, Bewegungsnummer = spule.Bewegungsnummer, Projekt_ID = Projekt.Item_ID };
            if (await SendenAsync(message, context.ProjektSpuleDeleteMessage))
            {
                // Remove matches by reference, and the same instance is held in both lists.
                alleSpulen.Remove(spule);
                ProjektSpulen.Remove(spule);
            }
        }
        catch (Exception)
        {
            ErrorMessageTitle = Sprache.ProjekteDetails_Error_UnerwarteterFehler;
            ErrorMessage = Sprache.ProjekteDetails_Error_UnerwarteterFehlerSpuleloeschen;
        }
        finally
        {
            _exclusiveAction.Release();
        }
    }

    /// <summary>
    /// Saves the message in the offline store and pushes it; a refusal shows the service's text, offline the message
    /// stays queued for the next sync.
    /// </summary>
    private async Task<bool> SendenAsync<T>(T message, Microsoft.EntityFrameworkCore.DbSet<T> set) where T : class
    {
        // The message is saved locally before the connection check, so it remains in the offline
        // store when there is no connection.
        await set.AddAsync(message);
        await context.SaveChangesAsync();
        if (!ConnectionChecker.IsConnected)
        {
            ErrorMessageTitle = Sprache.ProjekteDetails_Error_InternetverbindungTitel;
            ErrorMessage = Sprache.ProjekteDetails_Error_InternetverbindungHerstellen;
            return false;
        }
        // PushAsync sends the set's pending operations to the service, and its result reports any
        // requests that failed.
        var result = await set.PushAsync();
        if (result.IsSuccessful)
            return true;
        // Only the first failed response is shown. A 401 gets the missing-rights title, and any
        // other status gets the unexpected-error title, with the response body as the message
        // text.
        var response = result.FailedRequests.Values.First();
        ErrorMessageTitle = response.StatusCode == System.Net.HttpStatusCode.Unauthorized ? Sprache.ProjekteDetails_Error_KeineRechte : Sprache.ProjekteDetails_Error_UnerwarteterFehler;
        ErrorMessage = await response.Content.ReadAsStringAsync();
        return false;
    }
}
