/*
 * Adds plastic drums without a number to the Freimeldung. Appearing reads the articles from the
 * local store, so the list is available offline. Uebernehmen checks the chosen article and the
 * count together, and rejects a second numberless entry for the same QUALANORType. It then appends
 * a FreimeldungSpule with that count to GlobalData.FreimeldungSpulen, saves GlobalData and goes to
 * the Freimeldung capture page.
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

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// Plastic drums without a number for the Freimeldung: an article of the synced ArtikelKonfiguration and a count.
/// </summary>
public partial class SpuleMultiKunststoffPageViewModel : ViewModelBase
{
    [ObservableProperty]
    ArtikelKonfiguration artikel;

    /// <summary>
    /// The count is kept as the typed text and turned into an int only in Uebernehmen.
    /// </summary>
    [ObservableProperty]
    string stueckzahl;

    public ObservableRangeCollection<ArtikelKonfiguration> ArtikelItems { get; } = [];

    public LocalizedString KunststoffspuleText => LocalizedString.Set(Sprache.SpuleMultiKunststoff_Kunststoffspule, "Sprache.SpuleMultiKunststoff_Kunststoffspule");
    public LocalizedString KunststoffspuleTitelText => LocalizedString.Set(Sprache.SpuleMultiKunststoff_KunststoffspuleTitel, "Sprache.SpuleMultiKunststoff_KunststoffspuleTitel");
    public LocalizedString PlaceholderStueckzahl => LocalizedString.Set(Sprache.SpuleMultiKunststoff_Placeholder_Stueckzahl, "Sprache.SpuleMultiKunststoff_Placeholder_Stueckzahl");
    public LocalizedString UebernehmenText => LocalizedString.Set(Sprache.SpuleMultiKunststoff_Uebernehmen, "Sprache.SpuleMultiKunststoff_Uebernehmen");
    public LocalizedString AbbrechenText => LocalizedString.Set(Sprache.Abbrechen, "Sprache.Abbrechen");

    private readonly AppDbContext context;

    public SpuleMultiKunststoffPageViewModel(AppDbContext context, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("SpuleMultiKunststoff_Titel"));
        this.context = context;
    }

    [RelayCommand]
    async Task Appearing()
    {
        ErrorMessageTitle = "";
        ErrorMessage = "";
        // The article list is read again on each appearing and sorted by Bezeichnung.
        ArtikelItems.ReplaceRange((await context.ArtikelKonfiguration.ToListAsync()).OrderBy(x => x.Bezeichnung));
    }

    [RelayCommand]
    Task Abbrechen() => NavigationService.GoToAsync("..");

    [RelayCommand]
    async Task Uebernehmen()
    {
        // A tap while Uebernehmen is running is ignored, so the same article cannot be added twice
        // in parallel.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            ErrorMessageTitle = "";
            ErrorMessage = "";
            // Errors are collected instead of returning at the first one, so a missing article and
            // a missing count are reported together, as two lines that each start with "- ".
            var fehler = new List<string>();
            if (Artikel == null)
                fehler.Add(Sprache.SpuleMultiKunststoff_Validation_KunststoffspuleErforderlich);
            var text = Stueckzahl?.Trim();
            // Stays 0 when parsing is skipped. In that case fehler already holds a count error, so
            // 0 is never stored.
            int menge = 0;
            if (string.IsNullOrEmpty(text))
                fehler.Add(Sprache.SpuleMultiKunststoff_Validation_StueckzahlErforderlich);
            else if (!text.All(char.IsDigit))
                fehler.Add(Sprache.SpuleMultiKunststoff_Validation_StueckzahlGanzzahl);
            // Only digits: a number that does not fit an int is too large.
            else if (!int.TryParse(text, out menge))
                fehler.Add(Sprache.SpuleMultiKunststoff_Validation_StueckzahlMaximal);
            else if (menge < 1)
                fehler.Add(Sprache.SpuleMultiKunststoff_Validation_StueckzahlMindestens);
            // For example, "0" gets as far as the minimum check, while "3000000000" consists only
            // of digits but is larger than int.MaxValue, so it gets the maximum message.
            if (fehler.Count > 0)
            {
                ErrorMessageTitle = Sprache.Validation_Fehler;
                ErrorMessage = string.Join("\n", fehler.Select(x => "- " + x));
                return;
            }
            // Only one numberless entry per article type is allowed. Numbered drums of the same
            // type do not count. Artikel is not null here, because validation already required it.
            if (GlobalData.FreimeldungSpulen?.Any(x => x.Spulennummer == null && x.QUALANORType == Artikel.QUALANORType) == true)
            {
                ErrorMessageTitle = Sprache.SpuleMultiKunststoff_Error_SpulebereitserfasstTitel;
                ErrorMessage = Sprache.SpuleMultiKunststoff_Error_SpulebereitserfasstText;
                return;
            }

            (GlobalData.FreimeldungSpulen ??= []).Add(new FreimeldungSpule { QUALANORType = Artikel.QUALANORType, Menge = menge });
            // GlobalData is saved so the collected list is kept beyond this session.
            GlobalData.SaveProperties();
            // The absolute route makes the Freimeldung capture page the current page, so the user
            // does not step back through the selection pages.
            await NavigationService.GoToAsync("///FreimeldungErfassenPage");
        }
        finally
        {
            _exclusiveAction.Release();
        }
    }
}
