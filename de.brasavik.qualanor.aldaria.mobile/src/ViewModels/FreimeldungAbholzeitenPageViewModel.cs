/*
 * Holds step four of the Freimeldung wizard as editable pickup times and loading-aid flags.
 * Appearing fills them from this step's earlier answer in GlobalData, else from the saved pickup
 * address, and otherwise leaves them as they are. Weiter checks both time ranges through Pruefen
 * and checks the loading-aid choice, then shows all errors as one dashed list. Only when there are
 * no errors does it store a FreimeldungAbholzeiten in GlobalData, save it and move on to the
 * optional details page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// Step 4 of the Freimeldung: pickup times Monday to Thursday and Friday, and the loading aids on site.
/// </summary>
public partial class FreimeldungAbholzeitenPageViewModel : ViewModelBase
{
    /// <summary>
    /// The times are nullable, so a picker the user never touched counts as missing in Pruefen.
    /// </summary>
    [ObservableProperty]
    TimeSpan? moDoVon;

    [ObservableProperty]
    TimeSpan? moDoBis;

    [ObservableProperty]
    TimeSpan? frVon;

    [ObservableProperty]
    TimeSpan? frBis;

    [ObservableProperty]
    bool ladehilfen;

    [ObservableProperty]
    bool gabelstapler;

    [ObservableProperty]
    bool hubwagen;

    [ObservableProperty]
    bool kran;

    /// <summary>
    /// The second argument names the Sprache key, so the text is found again after a language
    /// change.
    /// </summary>
    public LocalizedString AbholzeitenText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_Abholzeiten, "Sprache.FreimeldungAbholzeiten_Abholzeiten");
    public LocalizedString MontagDonnerstagText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_MontagDonnerstag, "Sprache.FreimeldungAbholzeiten_MontagDonnerstag");
    public LocalizedString FreitagText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_Freitag, "Sprache.FreimeldungAbholzeiten_Freitag");
    public LocalizedString LadehilfenvorhandenText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_Ladehilfenvorhanden, "Sprache.FreimeldungAbholzeiten_Ladehilfenvorhanden");
    public LocalizedString LadehilfenText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_LadehilfenText, "Sprache.FreimeldungAbholzeiten_LadehilfenText");
    public LocalizedString GabelstaplerText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_Gabelstapler, "Sprache.FreimeldungAbholzeiten_Gabelstapler");
    public LocalizedString HubwagenText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_Hubwagen, "Sprache.FreimeldungAbholzeiten_Hubwagen");
    public LocalizedString KranText => LocalizedString.Set(Sprache.FreimeldungAbholzeiten_Kran, "Sprache.FreimeldungAbholzeiten_Kran");
    public LocalizedString WeiterText => LocalizedString.Set(Sprache.Weiter, "Sprache.Weiter");

    public FreimeldungAbholzeitenPageViewModel(NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("FreimeldungAbholzeiten_Titel"));
    }

    /// <summary>
    /// Earlier input of this step first; otherwise the times and loading aids (by their German names) of the saved
    /// pickup address.
    /// </summary>
    [RelayCommand]
    void Appearing()
    {
        // Clears errors left over from an earlier visit.
        ErrorMessageTitle = "";
        ErrorMessage = "";
        var zeiten = GlobalData.FreimeldungAbholzeiten;
        var adresse = GlobalData.FreimeldungAbholadresse;
        // Earlier input of this step takes precedence over the address, so going back and forth
        // keeps the user's edits.
        if (zeiten != null)
        {
            (MoDoVon, MoDoBis, FrVon, FrBis) = (zeiten.MoDoVon, zeiten.MoDoBis, zeiten.FrVon, zeiten.FrBis);
            (Ladehilfen, Gabelstapler, Hubwagen, Kran) = (zeiten.Ladehilfen, zeiten.Gabelstapler, zeiten.Hubwagen, zeiten.Kran);
        }
        else if (adresse != null)
        {
            (MoDoVon, MoDoBis, FrVon, FrBis) = (adresse.AbholzeitMontagBisDonnerstagVon, adresse.AbholzeitMontagBisDonnerstagBis, adresse.AbholzeitFreitagVon, adresse.AbholzeitFreitagBis);
            // A null LadehilfeVorhanden counts as no loading aids.
            Ladehilfen = adresse.LadehilfeVorhanden == true;
            // nameof yields the German property name, which is searched for in the address's
            // Ladehilfe.
            Gabelstapler = adresse.Ladehilfe?.Contains(nameof(Gabelstapler)) == true;
            Hubwagen = adresse.Ladehilfe?.Contains(nameof(Hubwagen)) == true;
            Kran = adresse.Ladehilfe?.Contains(nameof(Kran)) == true;
        }
    }

    [RelayCommand]
    async Task Weiter()
    {
        // Wait(0) drops a second tap while validation or navigation is still running.
        if (!_exclusiveAction.Wait(0)) return;

        var fehler = new List<string>();
        // Both ranges are always checked, so every missing or reversed time is reported at once.
        Pruefen(MoDoVon, MoDoBis, Sprache.FreimeldungAbholzeiten_Validation_MontagDonnerstagVonErforderlich, Sprache.FreimeldungAbholzeiten_Validation_MontagDonnerstagBisErforderlich, Sprache.FreimeldungAbholzeiten_Validation_MontagDonnerstagVonBis, fehler);
        Pruefen(FrVon, FrBis, Sprache.FreimeldungAbholzeiten_Validation_FreitagVonErforderlich, Sprache.FreimeldungAbholzeiten_Validation_FreitagBisErforderlich, Sprache.FreimeldungAbholzeiten_Validation_FreitagVonBis, fehler);
        // Saying loading aids are present without choosing one of the three is an error.
        if (Ladehilfen && !Gabelstapler && !Hubwagen && !Kran)
            fehler.Add(Sprache.FreimeldungAbholzeiten_Validation_LadehilfeWelche);

        if (fehler.Count > 0)
        {
            ErrorMessageTitle = Sprache.Validation_Fehler;
            // Example: with both Friday times missing, the message is "- " plus the Friday-from
            // text, a newline, then "- " plus the Friday-to text.
            ErrorMessage = string.Join("\n", fehler.Select(x => "- " + x));
        }
        else
        {
            ErrorMessageTitle = "";
            ErrorMessage = "";
            // The .Value reads are only reached without errors, which means Pruefen found all four
            // times set. Each aid is stored as false when Ladehilfen is off, so ticks made before
            // switching it off are dropped.
            GlobalData.FreimeldungAbholzeiten = new FreimeldungAbholzeiten
            {
                MoDoVon = MoDoVon.Value,
                MoDoBis = MoDoBis.Value,
                FrVon = FrVon.Value,
                FrBis = FrBis.Value,
                Ladehilfen = Ladehilfen,
                Gabelstapler = Ladehilfen && Gabelstapler,
                Hubwagen = Ladehilfen && Hubwagen,
                Kran = Ladehilfen && Kran
            };
            GlobalData.SaveProperties();

            await NavigationService.GoToAsync("FreimeldungOptionaleAngabenPage");
        }

        _exclusiveAction.Release();
    }

    static void Pruefen(TimeSpan? von, TimeSpan? bis, string vonErforderlich, string bisErforderlich, string vonBis, List<string> fehler)
    {
        if (von == null) fehler.Add(vonErforderlich);
        if (bis == null) fehler.Add(bisErforderlich);
        // Equal or reversed times fail, for example 08:00 to 08:00 or 16:00 to 07:00. The order
        // check is skipped when either end is missing, because that case is already reported.
        if (von != null && bis != null && von >= bis) fehler.Add(vonBis);
    }
}
