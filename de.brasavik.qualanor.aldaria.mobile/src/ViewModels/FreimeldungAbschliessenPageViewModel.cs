/*
 * Ends the Freimeldung wizard. Appearing turns the wizard's parts in GlobalData into display
 * strings for the summary. Abschicken and Speichern both run AbschliessenAsync, which builds and
 * signs a FreimeldungMessage from the same GlobalData, adds it to the offline AppDbContext, saves,
 * clears the wizard and returns to the overview page. Only Abschicken also pushes the queued
 * messages and reports the result. Without a connection, Abschicken stores nothing and sets
 * KeineInternetverbindung instead, so the page can offer a retry or Speichern.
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
/// Last step of the Freimeldung: a summary of the wizard's data, then the signed FreimeldungMessage, stored offline
/// and pushed (or only stored without a connection, for the next sync); the wizard's data is cleared afterwards.
/// </summary>
public partial class FreimeldungAbschliessenPageViewModel : ViewModelBase
{
    /// <summary>
    /// Summary texts, one line per item, rebuilt on every Appearing.
    /// </summary>
    [ObservableProperty]
    string spulen;

    [ObservableProperty]
    string auftraggeber;

    [ObservableProperty]
    string abholadresse;

    [ObservableProperty]
    string abholzeiten;

    [ObservableProperty]
    string optionaleAngaben;

    /// <summary>
    /// Shows the choice between trying again and storing the message for the next sync.
    /// </summary>
    [ObservableProperty]
    bool keineInternetverbindung;

    /// <summary>
    /// These reuse texts from earlier wizard steps; the second argument names the Sprache key for a
    /// language change.
    /// </summary>
    public LocalizedString SpulenText => LocalizedString.Set(Sprache.FreimeldungErfassen_FreizumeldendeSpulen, "Sprache.FreimeldungErfassen_FreizumeldendeSpulen");
    public LocalizedString AuftraggeberText => LocalizedString.Set(Sprache.FreimeldungAuftraggeberAnsprechpartner_Titel, "Sprache.FreimeldungAuftraggeberAnsprechpartner_Titel");
    public LocalizedString AbholadresseText => LocalizedString.Set(Sprache.FreimeldungAbholanschrift_Abholadresse, "Sprache.FreimeldungAbholanschrift_Abholadresse");
    public LocalizedString AbholzeitenText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_Abholzeiten, "Sprache.FreimeldungAbholzeiten_Abholzeiten");
    public LocalizedString OptionaleAngabenText => LocalizedString.Set(Sprache.FreimeldungOptionaleAngaben_Titel, "Sprache.FreimeldungOptionaleAngaben_Titel");
    public LocalizedString AbschickenText => LocalizedString.Set(Sprache.FreimeldungOptionaleAngaben_Freimeldungabschicken, "Sprache.FreimeldungOptionaleAngaben_Freimeldungabschicken");
    public LocalizedString KeineInternetverbindungText => LocalizedString.Set(Sprache.FreimeldungAbschliessen_KeineInternetverbindung, "Sprache.FreimeldungAbschliessen_KeineInternetverbindung");
    public LocalizedString KeineInternetverbindungHinweisText => LocalizedString.Set(Sprache.FreimeldungAbschliessen_KeineInternetverbindungText, "Sprache.FreimeldungAbschliessen_KeineInternetverbindungText");
    public LocalizedString AlternativSpeichernText => LocalizedString.Set(Sprache.FreimeldungAbschliessen_AlternativSpeichern, "Sprache.FreimeldungAbschliessen_AlternativSpeichern");
    public LocalizedString ErneutVersuchenText => LocalizedString.Set(Sprache.FreimeldungAbschliessen_ErneutVersuchen, "Sprache.FreimeldungAbschliessen_ErneutVersuchen");
    public LocalizedString SpeichernText => LocalizedString.Set(Sprache.FreimeldungAbschliessen_Speichern, "Sprache.FreimeldungAbschliessen_Speichern");

    /// <summary>
    /// The offline store; the message is added here and remains queued until a push succeeds.
    /// </summary>
    private readonly AppDbContext context;
    private readonly IAlertService alertService;

    public FreimeldungAbschliessenPageViewModel(AppDbContext context, IAlertService alertService, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("FreimeldungAbschliessen_Titel"));
        this.context = context;
        this.alertService = alertService;
    }

    [RelayCommand]
    void Appearing()
    {
        var auftraggeber = GlobalData.FreimeldungAuftraggeberAnsprechpartner;
        var adr = GlobalData.FreimeldungAbholadresse;
        var zeiten = GlobalData.FreimeldungAbholzeiten;
        var optional = GlobalData.FreimeldungOptionaleAngaben;
        // A position with a drum number shows that number, otherwise its quantity and type; for
        // example, Menge 3 and type K1 give "3x K1". A null list gives an empty string.
        Spulen = string.Join("\n", GlobalData.FreimeldungSpulen?.Select(x => x.Spulennummer ?? x.Menge + "x " + x.QUALANORType) ?? []);
        Auftraggeber = auftraggeber == null ? "" : $"{auftraggeber.AuftraggeberFirma} ({auftraggeber.AuftraggeberKundennummer})\n{auftraggeber.AnsprechpartnerName}\n{auftraggeber.AnsprechpartnerTelefon}\n{auftraggeber.AnsprechpartnerEmail}";
        // Blank parts are dropped, so a missing second company line or country leaves no empty
        // line. Street and number share one line, and postcode and town share another.
        Abholadresse = adr == null ? "" : string.Join("\n", new[] { adr.Firma1, adr.Firma2, $"{adr.Strasse} {adr.Hausnr}", $"{adr.PLZ} {adr.Ort}", adr.Land?.Bezeichnung }.Where(x => !string.IsNullOrWhiteSpace(x)));
        // Times are formatted as hours and minutes, for example "07:30 - 16:00". The loading-aid
        // line is added only when loading aids are on.
        Abholzeiten = zeiten == null ? "" : $"{Sprache.FreimeldungAbholzeiten_MontagDonnerstag}: {zeiten.MoDoVon:hh\\:mm} - {zeiten.MoDoBis:hh\\:mm}\n{Sprache.FreimeldungAbholzeiten_Freitag}: {zeiten.FrVon:hh\\:mm} - {zeiten.FrBis:hh\\:mm}"
            + (zeiten.Ladehilfen ? "\n" + Ladehilfe(zeiten) : "");
        // Either optional value may be missing. The date uses the current culture's short date
        // format.
        OptionaleAngaben = string.Join("\n", new[] { optional?.Bemerkungen, optional?.SpaetesterAbholtermin?.ToShortDateString() }.Where(x => !string.IsNullOrWhiteSpace(x)));
    }

    /// <summary>
    /// The loading aids by their German names, as the service keeps them.
    /// </summary>
    static string Ladehilfe(DataObjects.FreimeldungAbholzeiten zeiten)
        => string.Join(", ", new[] { (zeiten.Gabelstapler, "Gabelstapler"), (zeiten.Hubwagen, "Hubwagen"), (zeiten.Kran, "Kran") }.Where(x => x.Item1).Select(x => x.Item2));

    [RelayCommand]
    Task Abschicken() => AbschliessenAsync(true);

    [RelayCommand]
    Task Speichern() => AbschliessenAsync(false);

    /// <summary>
    /// When senden is true the message is pushed after saving; when false it is only saved.
    /// </summary>
    async Task AbschliessenAsync(bool senden)
    {
        // A second tap on either button while one is running is dropped.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        ShowLoadingView = true;
        try
        {
            // This is checked before the message is built, so nothing is stored. The finally block
            // still hides the loading view and releases the semaphore.
            if (senden && !ConnectionChecker.IsConnected)
            {
                KeineInternetverbindung = true;
                return;
            }

            var message = await ErstelleMessageAsync();
            await context.FreimeldungMessage.AddAsync(message);
            // The message is saved locally before the push, so it stays queued for the next sync
            // if the push fails.
            await context.SaveChangesAsync();

            // The wizard data is cleared only after the message is saved, because
            // ErstelleMessageAsync reads it.
            GlobalData.FreimeldungVerwerfen();
            GlobalData.SaveProperties();

            if (senden)
            {
                // A refused push leaves the message queued for the next sync.
                var result = await context.FreimeldungMessage.PushAsync();
                // On failure, the alert shows the reason phrase of the first failed request.
                if (result.IsSuccessful)
                    await alertService.ShowAlertAsync(Sprache.FreimeldungAbschliessen_FreimeldungAbgeschlossen, Sprache.FreimeldungAbschliessen_FreimeldungAbgeschlossenText, Sprache.OK);
                else
                    await alertService.ShowAlertAsync(Sprache.FreimeldungAbschliessen_Titel, result.FailedRequests.Values.FirstOrDefault()?.ReasonPhrase, Sprache.OK);
            }
            // Hides the no-connection choice that an earlier Abschicken without a connection had
            // shown.
            KeineInternetverbindung = false;
            // The absolute Shell route replaces the navigation stack with the overview, leaving
            // the wizard pages behind.
            await NavigationService.GoToAsync("///UebersichtPage");
        }
        finally
        {
            ShowLoadingView = false;
            _exclusiveAction.Release();
        }
    }

    /// <summary>
    /// The message from the wizard's GlobalData, signed once every field but SigningKey is set. The pickup contact is
    /// the saved address's, else the contact person of step 2; times of day lie on 2000-01-01.
    /// </summary>
    async Task<FreimeldungMessage> ErstelleMessageAsync()
    {
        var auftraggeber = GlobalData.FreimeldungAuftraggeberAnsprechpartner;
        var adr = GlobalData.FreimeldungAbholadresse;
        var zeiten = GlobalData.FreimeldungAbholzeiten;
        var optional = GlobalData.FreimeldungOptionaleAngaben;
        // Example: a pickup time of 07:30 becomes 2000-01-01 07:30.
        var tag = new DateTime(2000, 1, 1);
        // A new Guid is created on each call, so saving twice produces two messages. Positionen
        // holds the drums as a JSON array of number, type and quantity, and the customer number
        // and contact person come from step 2.
        var message = new FreimeldungMessage(Guid.NewGuid())
        {
            User_SID = GlobalData.CurrentUserDetails.User_SID,
            Freimeldedatum = DateTime.Now,
            Kundennummer = auftraggeber.AuftraggeberKundennummer,
            FreimelderName = auftraggeber.AnsprechpartnerName,
            FreimelderEmail = auftraggeber.AnsprechpartnerEmail,
            FreimelderTelefon = auftraggeber.AnsprechpartnerTelefon,
            AbholdatenAdresseName = adr.Firma1,
            AbholdatenAdresseNameZusatz = adr.Firma2,
            AbholdatenStrasse = adr.Strasse,
            AbholdatenHausnummer = adr.Hausnr,
            AbholdatenLKZ = adr.Land?.ID,
            AbholdatenPLZ = adr.PLZ,
            AbholdatenOrt = adr.Ort,
            AbholdatenBemerkung = optional?.Bemerkungen,
            AbholdatenAnsprechpartnerName = adr.AnsprechpartnerName ?? auftraggeber.AnsprechpartnerName,
            AbholdatenAnsprechpartnerTelefon = adr.AnsprechpartnerTelefon ?? auftraggeber.AnsprechpartnerTelefon,
            AbholdatenAnsprechpartnerEmail = adr.AnsprechpartnerEmail ?? auftraggeber.AnsprechpartnerEmail,
            AbholdatenAbholzeitMontagBisDonnerstagVon = tag.Add(zeiten.MoDoVon),
            AbholdatenAbholzeitMontagBisDonnerstagBis = tag.Add(zeiten.MoDoBis),
            AbholdatenAbholzeitFreitagVon = tag.Add(zeiten.FrVon),
            AbholdatenAbholzeitFreitagBis = tag.Add(zeiten.FrBis),
            AbholdatenSpaetesterAbholtermin = optional?.SpaetesterAbholtermin,
            Ladehilfe = zeiten.Ladehilfen ? Ladehilfe(zeiten) : null,
            Positionen = JsonConvert.SerializeObject(GlobalData.FreimeldungSpulen.Select(x => new FreimeldungPositionMessage { Spulennummer = x.Spulennummer, QUALANORType = x.QUALANORType, Menge = x.Menge })),
            Sprache = GlobalData.Sprache,
            AbholadresseSpeichern = adr.AbholadresseSpeichern
        };
        // The signature bytes are stored Base64-encoded in SigningKey.
        message.SigningKey = Convert.ToBase64String(await SigningKeyHelper.GetSignatureAsync(message));
        return message;
    }
}
