/*
 * Takes a typed drum number for either the Freimeldung or a project, depending on the "page" query
 * value, which defaults to Freimeldung. Uebernehmen runs under the shared gate and checks in
 * order: empty, digits only, already collected, local serial number data, and for projects an
 * online membership test. A number that passes is appended to GlobalData.FreimeldungSpulen, with
 * the drum's type and count 1, or to GlobalData.ProjekteSpulen. GlobalData is then saved and the
 * entry loses focus. For the Freimeldung the page then goes to its capture page, and for a project
 * it goes back one page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using Microsoft.EntityFrameworkCore;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

/// <summary>
/// A drum number typed in for the Freimeldung or a project ("page"); checked like on the drum tab and collected in GlobalData.
/// </summary>
public partial class SpuleMultiManuellPageViewModel : ViewModelBase, IQueryAttributable
{
    [ObservableProperty]
    string spulennummer = string.Empty;

    /// <summary>
    /// The default applies when no "page" entry arrives, for example when this page is opened
    /// without query values.
    /// </summary>
    PageEnum page = PageEnum.Freimeldung;
    /// <summary>
    /// Null when no "projekt" entry arrives or the value is not a ProjektKonfiguration, because of
    /// the as-cast.
    /// </summary>
    ProjektKonfiguration projekt;

    public LocalizedString ManuelleEingabeText => LocalizedString.Set(Sprache.SpuleMultiManuell_ManuelleEingabe, "Sprache.SpuleMultiManuell_ManuelleEingabe");
    public LocalizedString Placeholder9stelligeSpulennummer => LocalizedString.Set(Sprache.SpuleMultiManuell_Placeholder_9stelligeSpulennummer, "Sprache.SpuleMultiManuell_Placeholder_9stelligeSpulennummer");
    public LocalizedString UebernehmenText => LocalizedString.Set(Sprache.SpuleMultiManuell_Uebernehmen, "Sprache.SpuleMultiManuell_Uebernehmen");
    public LocalizedString AbbrechenText => LocalizedString.Set(Sprache.Abbrechen, "Sprache.Abbrechen");

    private readonly AppDbContext context;
    private readonly IHttpClientFactory httpClientFactory;

    public SpuleMultiManuellPageViewModel(AppDbContext context, IHttpClientFactory httpClientFactory, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("SpuleMultiManuell_Titel"));
        this.context = context;
        this.httpClientFactory = httpClientFactory;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("page", out var value) && value is PageEnum p)
            page = p;
        // A "projekt" entry of another type sets the field to null instead of keeping the previous
        // value.
        if (query.TryGetValue("projekt", out var k))
            projekt = k as ProjektKonfiguration;
    }

    [RelayCommand]
    void Appearing()
    {
        ErrorMessageTitle = "";
        ErrorMessage = "";
        // Asks the page to focus the number entry, in the same way as the drum tab.
        WeakReferenceMessenger.Default.Send(new SpulennummerEntyFocusMessage(FocusChange.Focus));
    }

    [RelayCommand]
    Task Abbrechen() => NavigationService.GoToAsync("..");

    /// <summary>
    /// Digits inside a synced Seriennummer range, not yet collected (for the project passed as "projekt" checked like
    /// the scanner does); then back to the page that collects.
    /// </summary>
    [RelayCommand]
    async Task Uebernehmen()
    {
        // Returns at once while another Uebernehmen holds the gate, so a double tap cannot add the
        // number twice.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            ErrorMessageTitle = "";
            ErrorMessage = "";
            var nummer = Spulennummer?.Trim();
            if (string.IsNullOrEmpty(nummer))
            {
                ErrorMessageTitle = Sprache.SpuleMultiManuell_Error_EingabefehlerTitel;
                ErrorMessage = Sprache.SpuleMultiManuell_Error_EingabefehlerText;
                return;
            }
            // Only digits are checked here, with no length check. A wrong length is left to the
            // serial number lookup. For example, "12a" is rejected here, while "12" reaches the
            // lookup.
            if (!nummer.All(char.IsDigit))
            {
                ErrorMessageTitle = Sprache.SpuleMultiManuell_Error_UngueltigeSpulennummerTitel;
                ErrorMessage = Sprache.SpuleMultiManuell_Error_UngueltigeSpulennummerText;
                return;
            }
            // The duplicate check runs against the list for the current page. For the Freimeldung
            // it compares each row's Spulennummer, and for projects it tests the plain string
            // list.
            if (page == PageEnum.Freimeldung ? GlobalData.FreimeldungSpulen?.Any(x => x.Spulennummer == nummer) == true : GlobalData.ProjekteSpulen?.Contains(nummer) == true)
            {
                ErrorMessageTitle = Sprache.SpuleMultiManuell_Error_SpulebereitserfasstTitel;
                ErrorMessage = page == PageEnum.Freimeldung ? Sprache.SpuleMultiManuell_Error_SpulebereitserfasstFreimeldung : Sprache.SpuleMultiManuell_Error_SpulebereitserfasstProjekt;
                return;
            }
            // Besides validating the number, the row found here provides the QUALANORType stored
            // for Freimeldung drums.
            var seriennummer = await context.FindSeriennummerAsync(nummer);
            if (seriennummer == null)
            {
                ErrorMessageTitle = Sprache.SpuleMultiManuell_Error_UngueltigeSpuleTitel;
                ErrorMessage = Sprache.SpuleMultiManuell_Error_UngueltigeSpuleText;
                return;
            }
            if (page == PageEnum.Projekte)
            {
                // The project check needs the remote tables, so without a connection the number is
                // refused rather than collected unchecked.
                if (!ConnectionChecker.IsConnected)
                {
                    ErrorMessageTitle = Sprache.SpuleMultiScannen_Error_KeineInternetverbindungTitel;
                    ErrorMessage = Sprache.SpuleMultiScannen_Error_KeineInternetverbindungText;
                    return;
                }
                // The result has three states. False lets the number through. Null shows the
                // invalid-drum texts, and true shows the already-in-project text.
                var imProjekt = await SpuleMultiScannenPageViewModel.IstImProjektAsync(httpClientFactory, projekt, nummer);
                if (imProjekt != false)
                {
                    ErrorMessageTitle = imProjekt == null ? Sprache.SpuleMultiManuell_Error_UngueltigeSpuleTitel : Sprache.SpuleMultiManuell_Error_SpulebereitserfasstTitel;
                    ErrorMessage = imProjekt == null ? Sprache.SpuleMultiManuell_Error_UngueltigeSpuleText : Sprache.SpuleMultiManuell_Error_SpulebereitserfasstProjekt;
                    return;
                }
            }

            // Freimeldung drums with a number always get count 1 and the type from the serial
            // number row. Project drums are kept as plain numbers, which the details page sends as
            // JSON.
            if (page == PageEnum.Freimeldung)
                (GlobalData.FreimeldungSpulen ??= []).Add(new FreimeldungSpule { Spulennummer = nummer, QUALANORType = seriennummer.QUALANORType, Menge = 1 });
            else
                (GlobalData.ProjekteSpulen ??= []).Add(nummer);
            // Saving keeps the collected numbers in GlobalData even if the app is closed before
            // they are sent.
            GlobalData.SaveProperties();

            WeakReferenceMessenger.Default.Send(new SpulennummerEntyFocusMessage(FocusChange.Unfocus));
            // The Freimeldung uses an absolute route to its capture page, while a project returns
            // one page back.
            await NavigationService.GoToAsync(page == PageEnum.Freimeldung ? "///FreimeldungErfassenPage" : "..");
        }
        catch (Exception)
        {
            ErrorMessageTitle = Sprache.SpuleMultiManuell_Error_UnerwarteterFehlerTitel;
            ErrorMessage = Sprache.SpuleMultiManuell_Error_UnerwarteterFehlerText;
        }
        finally
        {
            _exclusiveAction.Release();
        }
    }
}
