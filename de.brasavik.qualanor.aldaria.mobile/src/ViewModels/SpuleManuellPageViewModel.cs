/*
 * Handles the drum tab's manual entry. Appearing clears old errors and, through
 * WeakReferenceMessenger, asks the page to focus the number entry. Uebernehmen checks the input in
 * a fixed order: empty, exactly nine digits, then a lookup in the local serial number data. Each
 * failed check shows its own texts and ends the command. A number that passes removes focus from
 * the entry and opens the drum info page with the trimmed number.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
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
/// Drum tab: a drum number typed in is checked against the local serial number ranges and opens the drum's info.
/// </summary>
public partial class SpuleManuellPageViewModel : ViewModelBase
{
    /// <summary>
    /// Bound to the entry. The check works on a trimmed copy, so the property itself keeps any
    /// spaces typed.
    /// </summary>
    [ObservableProperty]
    string spulennummer = string.Empty;

    /// <summary>
    /// Set by the page while it is shown.
    /// </summary>
    [ObservableProperty]
    bool inView;

    public LocalizedString ManuelleEingabeText => new(() => LocalizationResourceManager.GetString("SpuleManuell_ManuelleEingabe"));
    public LocalizedString Placeholder9stelligeSpulennummer => new(() => LocalizationResourceManager.GetString("SpuleManuell_Placeholder_9stelligeSpulennummer"));
    public LocalizedString UebernehmenText => new(() => LocalizationResourceManager.GetString("SpuleManuell_Uebernehmen"));
    public LocalizedString SpulenscannenText => new(() => LocalizationResourceManager.GetString("SpuleManuell_Spulescannen"));
    public LocalizedString SpulennummerscannenText => new(() => LocalizationResourceManager.GetString("SpuleManuell_Spulennummerscannen"));

    private readonly AppDbContext context;

    public SpuleManuellPageViewModel(AppDbContext context, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
        : base(navigationService, connectionChecker, globalData)
    {
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("SpuleManuell_Titel"));
        this.context = context;
    }

    [RelayCommand]
    void Appearing()
    {
        ErrorMessageTitle = "";
        ErrorMessage = "";
        // The page receives this message and focuses the entry, so the user can type right away.
        WeakReferenceMessenger.Default.Send(new SpulennummerEntyFocusMessage(FocusChange.Focus));
    }

    [RelayCommand]
    Task GoBack() => NavigationService.GoToAsync("///UebersichtPage");

    /// <summary>
    /// The number must have nine digits and lie in a range of a synced Seriennummer row.
    /// </summary>
    [RelayCommand]
    async Task Uebernehmen()
    {
        // Returns at once while another Uebernehmen is running, so a second tap cannot start a
        // parallel check and navigation.
        if (!await _exclusiveAction.WaitAsync(0))
            return;

        try
        {
            ErrorMessageTitle = "";
            ErrorMessage = "";
            // Trimming here means " 123456789 " is accepted as 123456789, and a null property
            // gives null, which the next check treats as empty.
            var nummer = Spulennummer?.Trim();
            if (string.IsNullOrEmpty(nummer))
            {
                ErrorMessageTitle = Sprache.SpuleManuell_Error_EingabefehlerTitel;
                ErrorMessage = Sprache.SpuleManuell_Error_EingabefehlerText;
                return;
            }
            // Both length and content are checked. For example, "12345678" fails the length test
            // and "12345678A" fails the digit test.
            if (nummer.Length != 9 || !nummer.All(char.IsDigit))
            {
                ErrorMessageTitle = Sprache.SpuleManuell_Error_UngueltigeSpulennummerTitel;
                ErrorMessage = Sprache.SpuleManuell_Error_UngueltigeSpulennummerText;
                return;
            }
            // This reads only the local store, so the check also works without a connection. Null
            // means no range holds the number.
            var seriennummer = await context.FindSeriennummerAsync(nummer);
            if (seriennummer == null)
            {
                ErrorMessageTitle = Sprache.SpuleManuell_Error_UngueltigeSpuleTitel;
                ErrorMessage = Sprache.SpuleManuell_Error_UngueltigeSpuleText;
                return;
            }

            // Focus is removed from the entry before leaving the page.
            WeakReferenceMessenger.Default.Send(new SpulennummerEntyFocusMessage(FocusChange.Unfocus));
            // The trimmed number is passed on, not the raw input.
            await NavigationService.OpenSpuleninfoPage(new Dictionary<string, object> { { "spulennummer", nummer } });
        }
        catch (Exception)
        {
            ErrorMessageTitle = Sprache.SpuleManuell_Error_UnerwarteterFehlerTitel;
            ErrorMessage = Sprache.SpuleManuell_Error_UnerwarteterFehlerText;
        }
        finally
        {
            _exclusiveAction.Release();
        }
    }

    [RelayCommand]
    Task Scannen() => NavigationService.GoToAsync("SpuleScannenPage");
}
