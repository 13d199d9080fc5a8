/*
 * Collects the pickup address for a Freimeldung. The user can type it, pick a saved pickup
 * address, or take it from the device location; the entry is then validated, stored in GlobalData
 * and followed by navigation to FreimeldungAbholzeitenPage. On appearing, the view model pulls
 * saved addresses, countries and postcodes from the sync contexts, keeps the addresses whose
 * Kundennummer matches the client, and restores an earlier entry. A postcode lookup fills
 * Postleitzahlen, which narrows the place choice and then the country list. Picking a saved
 * address fills the form, and a manual edit clears that pick; BlockPlzOrtChange and
 * SetAbholadresseSelected suppress these reactions while the code writes fields itself.
 */
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Datasync.Client.Offline;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using de.brasavik.qualanor.aldaria.mobile.Views;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels
{
    public partial class FreimeldungAbholanschriftPageViewModel : ViewModels.Base.ViewModelBase
    {
        /// <summary>
        /// While true, ResetAbholadresseSelected leaves AbholadresseSelected alone.
        /// OnAbholadresseSelectedChanged sets it only around its own field writes.
        /// </summary>
        [ObservableProperty]
        private bool setAbholadresseSelected = false;

        /// <summary>
        /// The saved pickup address chosen in the quick selection. Setting it copies its data into
        /// the form, and manual edits of the form fields set it back to null.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SetAbholadresseSelected))]
        private AbholadresseKonfiguration? abholadresseSelected;

        /// <summary>
        /// Passed on to GlobalData by Weiter. It is switched off whenever a saved address is
        /// picked, and InitializeAsync restores it after restoring the pick.
        /// </summary>
        [ObservableProperty]
        private bool abholadresseSpeichern;

        [ObservableProperty]
        private string? firma1;

        [ObservableProperty]
        private string? firma2;

        [ObservableProperty]
        private string? strasse;

        [ObservableProperty]
        private string? hausnr;

        /// <summary>
        /// A PLZ typed by the user starts a postcode lookup through OnPLZChanged, unless
        /// LoadAddressData is the one writing it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsOrtEnabled))]
        private string? pLZ;

        /// <summary>
        /// Postcode rows found for the current PLZ. There can be several rows, one for each place
        /// and country, and they feed both the place choice and the country filter.
        /// </summary>
        public ObservableRangeCollection<Models.Postleitzahl> Postleitzahlen { get; } = [];


        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsLandEnabled))]
        private Models.Postleitzahl? selectedOrt;

        /// <summary>
        /// Place text that Validate checks and Weiter stores as Ort. It follows SelectedOrt, and
        /// typing a name that matches a row in Postleitzahlen selects that row.
        /// </summary>
        [ObservableProperty]
        private string? localOrt;

        /// <summary>
        /// Required by Validate. An Item_ID of "DE" switches the postcode rules to at most 5
        /// digits.
        /// </summary>
        [ObservableProperty]
        private Models.LandKonfiguration? land;



        /// <summary>
        /// An empty string means no error; ShowError turns true as soon as the text or the title is
        /// non-empty.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowError))]
        private string errorMessage = "";


        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowError))]
        private string errorMessageTitle = "";

        /// <summary>
        /// Per-field error flags. They are cleared at the start of InitializeAsync and Weiter, and
        /// Validate sets them again.
        /// </summary>
        [ObservableProperty]
        private bool firma1ValidationError;

        [ObservableProperty]
        private bool strasseValidationError;

        [ObservableProperty]
        private bool pLZValidationError;

        [ObservableProperty]
        private bool ortValidationError;

        [ObservableProperty]
        private bool landValidationError;

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, this is true if either the message or the title
        /// is non-empty.
        /// </summary>
        public bool ShowError => ErrorMessage is not null && ErrorMessage != "" ||
                                 ErrorMessageTitle is not null && ErrorMessageTitle != "";

        /// <summary>
        /// True while LoadAddressData writes PLZ, place and country, so the change handlers skip
        /// ChangePlz, ChangeOrt and the reset of the chosen saved address.
        /// </summary>
        [ObservableProperty]
        private bool blockPlzOrtChange;

        /// <summary>
        /// postcontext is used for pulling and querying postcodes, context for countries.
        /// serviceScopeFactory creates a short-lived scope for the user-specific context on each
        /// load.
        /// </summary>
        private readonly PostleitzahlDbContext postcontext;
        private readonly AppDbContext context;
        private readonly IServiceScopeFactory serviceScopeFactory;
        private readonly IStandortService standortService;
        /// <summary>
        /// Lets only one LoadAddressData run at a time; a caller that cannot enter within 500 ms
        /// gets no load at all.
        /// </summary>
        private readonly SemaphoreSlim addressDataSemaphore = new(1, 1);

        public bool IsAbholadresseSelected => AbholadresseSelected is not null;

        /// <summary>
        /// Called by the field change handlers, so any field edit outside
        /// OnAbholadresseSelectedChanged drops the chosen saved address.
        /// </summary>
        void ResetAbholadresseSelected()
        {
            if (!SetAbholadresseSelected)
            {
                AbholadresseSelected = null;
            }
        }

        /// <summary>
        /// These derived flags are not notified when the collections change, so ChangePlz,
        /// ChangeOrt and LoadAddressData raise their change events by hand. Example: PLZ "12345"
        /// with no rows leaves the place field disabled.
        /// </summary>
        public bool IsOrtEnabled => !string.IsNullOrEmpty(PLZ) && Postleitzahlen.Count > 0;
        public bool IsLandEnabled => SelectedOrt is not null && Laender.Count > 0;

        /// <summary>
        /// Abholadressen holds copies with converted pickup times, and Laender holds the countries
        /// offered right now. Both are refilled with ReplaceRange, never reassigned.
        /// </summary>
        public ObservableRangeCollection<AbholadresseKonfiguration> Abholadressen { get; } = [];
        public ObservableRangeCollection<LandKonfiguration> Laender { get; }

        /// <summary>
        /// Each getter builds a new LocalizedString from the current Sprache text paired with its
        /// resource key name.
        /// </summary>
        public LocalizedString Schnellauswahlabholadressetext => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Schnellauswahlabholadresse, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Schnellauswahlabholadresse));
        public LocalizedString StandortermittelnText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Standortermitteln, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Standortermitteln));
        public LocalizedString GespeicherteAbholadresseText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_GespeicherteAbholadresse, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_GespeicherteAbholadresse));
        public LocalizedString AbholadresseText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Abholadresse, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Abholadresse));
        public LocalizedString FirmaNameText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_FirmaName, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_FirmaName));
        public LocalizedString FirmaNameOptionalText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_FirmaNameOptional, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_FirmaNameOptional));
        public LocalizedString StrasseText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_Strasse, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_Strasse));
        public LocalizedString StrasseOptionalText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_StrasseOptional, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_StrasseOptional));
        public LocalizedString HausnummerText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_Hausnummer, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_Hausnummer));
        public LocalizedString PLZText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_PLZ, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_PLZ));
        public LocalizedString OrtText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_Ort, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_Ort));
        public LocalizedString LandText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_Land, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_Placeholder_Land));
        public LocalizedString AbholadresseSpeichernText => LocalizedString.Set(Services.LanguageService.Sprache.FreimeldungAbholanschrift_AbholadresseSpeichern, nameof(Services.LanguageService.Sprache.FreimeldungAbholanschrift_AbholadresseSpeichern));

        public LocalizedString WeiterText => LocalizedString.Set(Services.LanguageService.Sprache.Weiter, nameof(Services.LanguageService.Sprache.Weiter));

        #region Items
        /// <summary>
        /// Raw data as loaded from the local stores. Abholadressen and Laender are always derived
        /// from these two.
        /// </summary>
        private CommunityToolkit.Datasync.Client.ConcurrentObservableCollection<Models.AbholadresseKonfiguration> AbholadresseKonfigurationItems = [];
        private ICollection<Models.LandKonfiguration> LandKonfigurationItems = [];
        #endregion
        public FreimeldungAbholanschriftPageViewModel(PostleitzahlDbContext postcontext,
                                                      AppDbContext context,
                                                      IServiceScopeFactory serviceScopeFactory,
                                                      Services.NavigationService navigationService,
                                                      IStandortService standortService,
                                                      Services.IConnectionChecker connectionChecker,
                                                      global::qualanor.aldariaMaui.Services.GlobalData globalData) : base(navigationService, connectionChecker, globalData)
        {
            // Title gets a delegate that reads the resource by key, so the lookup happens each
            // time that delegate runs rather than once here.
            Title = new(() => Services.LanguageService.LocalizationResourceManager.GetString("FreimeldungAbholanschrift_Titel"));
            Abholadressen = [];
            Laender = [];

            this.postcontext = postcontext;
            this.context = context;
            this.serviceScopeFactory = serviceScopeFactory;
            this.standortService = standortService;
        }

        /// <summary>
        /// Any error while loading is only written to the debug output, so the page stays usable
        /// with whatever was loaded before the failure.
        /// </summary>
        [RelayCommand]
        public async Task Appearing()
        {
            try
            {
                await InitializeAsync();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Error in Appearing: {ex.Message} | {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Resets error state, refreshes the local stores, rebuilds the lists and then restores an
        /// earlier entry from GlobalData.FreimeldungAbholadresse.
        /// </summary>
        protected async Task InitializeAsync()
        {
            ErrorMessage = "";
            ErrorMessageTitle = "";

            Firma1ValidationError = false;
            StrasseValidationError = false;
            PLZValidationError = false;
            OrtValidationError = false;
            LandValidationError = false;


            // The user-specific context lives only within this scope and is disposed once the
            // items have been read.
            using (var scope = serviceScopeFactory.CreateScope())
            {
                var usercontext = scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>();
                try
                {
                    // The three pulls run in parallel, each on its own context. A failure in any
                    // of them is ignored, and the local data are read below anyway.
                    await Task.WhenAll(usercontext.AbholadresseKonfiguration.PullAsync(),
                                       context.LandKonfiguration.PullAsync(),
                                       postcontext.PullPostleitzahl());
                }
                catch
                {
                    //falls nicht online muss das erste pull fehlschlagen, dennoch reichen die offline daten für den weiteren Ablauf aus
                }

                // Two queries on two different contexts may run at once; EF Core does not allow
                // overlapping operations on a single DbContext.
                var ak = usercontext.AbholadresseKonfiguration.ToListAsync();
                var lk = context.LandKonfiguration.ToListAsync();
                await Task.WhenAll(ak, lk);

                AbholadresseKonfigurationItems.ReplaceAll(await ak);
                LandKonfigurationItems = await lk;
            }
            // Both lists must be rebuilt before the restore below, because the restore looks up
            // the saved address in Abholadressen and LoadAddressData filters the countries from
            // LandKonfigurationItems.
            InitAbholadressen();
            InitLaender();

            if (GlobalData.FreimeldungAbholadresse is not null)
            {
                // These setters run ResetAbholadresseSelected and so clear any pick. The saved
                // pick is set again further down.
                Firma1 = GlobalData.FreimeldungAbholadresse.Firma1;
                Firma2 = GlobalData.FreimeldungAbholadresse.Firma2;
                Strasse = GlobalData.FreimeldungAbholadresse.Strasse;
                Hausnr = GlobalData.FreimeldungAbholadresse.Hausnr;

                // Awaited, so the semaphore is free again before selecting the saved address
                // starts its own LoadAddressData.
                await LoadAddressData(GlobalData.FreimeldungAbholadresse.PLZ,
                                      GlobalData.FreimeldungAbholadresse.Ort,
                                      GlobalData.FreimeldungAbholadresse.Land?.ID);
                if (GlobalData.FreimeldungAbholadresse.AbholadresseId is not null)
                {
                    // Matched by Item_ID among the shown addresses with their converted times.
                    // SingleOrDefault yields null if the saved address no longer exists and throws
                    // if two items share the ID.
                    AbholadresseSelected = Abholadressen.SingleOrDefault(x => x.Item_ID == GlobalData.FreimeldungAbholadresse.AbholadresseId.Value);
                }

                // Must come after the selection above, because picking an address forces
                // AbholadresseSpeichern to false.
                AbholadresseSpeichern = GlobalData.FreimeldungAbholadresse.AbholadresseSpeichern;
            }
        }

        private void InitLaender()
        {
            // Countries sorted by Bezeichnung; later postcode lookups narrow this list.
            var lst = LandKonfigurationItems.OrderBy(x => x.Bezeichnung).ToList();
            // Sorted by Bezeichnung, in place of whatever Laender held.
            Laender.ReplaceRange(lst);
        }
        private void InitAbholadressen() // nur die Abholadressen mit der Kundennummer des Auftraggebers übernehmen und deren Abholzeiten umrechnen
        {
            // Requires GlobalData.FreimeldungAuftraggeberAnsprechpartner to be set by an earlier
            // step; if it is null, this line throws.
            var lst = AbholadresseKonfigurationItems
                    .Where(x => x.Kundennummer == GlobalData.FreimeldungAuftraggeberAnsprechpartner!.AuftraggeberKundennummer)
                     .OrderBy(x => x.Bezeichnung)
                     .ToList();

            // Each entry becomes a new object, so the converted times never overwrite the
            // originals in AbholadresseKonfigurationItems. Objects from an earlier build are
            // therefore not in the new list.
            var adressen = lst.Select(x =>
            {
                var moDoVon = ConvertToAbholzeit(x.AbholzeitMontagBisDonnerstagVon);
                var moDoBis = ConvertToAbholzeit(x.AbholzeitMontagBisDonnerstagBis);
                var frVon = ConvertToAbholzeit(x.AbholzeitFreitagVon);
                var frBis = ConvertToAbholzeit(x.AbholzeitFreitagBis);

                return new Models.AbholadresseKonfiguration()
                {
                    AbholzeitMontagBisDonnerstagVon = moDoVon,
                    AbholzeitMontagBisDonnerstagBis = moDoBis,
                    AbholzeitFreitagVon = frVon,
                    AbholzeitFreitagBis = frBis,
                    AdresseName = x.AdresseName,
                    AdresseNameZusatz = x.AdresseNameZusatz,
                    AnsprechpartnerEmail = x.AnsprechpartnerEmail,
                    AnsprechpartnerName = x.AnsprechpartnerName,
                    AnsprechpartnerTelefon = x.AnsprechpartnerTelefon,
                    Bemerkung = x.Bemerkung,
                    Bezeichnung = x.Bezeichnung,
                    CreatedAt = x.CreatedAt,
                    Hausnummer = x.Hausnummer,
                    Id = x.Id,
                    Item_ID = x.Item_ID,
                    Kundennummer = x.Kundennummer,
                    Ladehilfe = x.Ladehilfe,
                    Land = x.Land,
                    Ort = x.Ort,
                    PLZ = x.PLZ,
                    Strasse = x.Strasse,
                    UpdatedAt = x.UpdatedAt,
                    User_SID = x.User_SID,
                    Version = x.Version
                };
            })
                .ToList();
            Abholadressen.ReplaceRange(adressen);
        }

        /// <summary>
        /// Keeps only the time of day as seen in the CET zone, placed on a fixed base day. Example:
        /// 05:30 UTC in winter becomes 06:30 CET, so the result is 06:30 on the base day; null in
        /// gives null out.
        /// </summary>
        public static DateTime? ConvertToAbholzeit(DateTime? dateTime)
        {
            if (dateTime is null) return null;
            // A Kind of Unspecified is treated as local time here, and a UTC value is left as it
            // is. FindSystemTimeZoneById below throws if the system has no zone with that ID.
            DateTime utcTime = dateTime.Value.ToUniversalTime();

            // Als "Lokale Zeit" (entspricht Europe/Berlin)
            DateTime helper = TimeZoneInfo.ConvertTime(utcTime, TimeZoneInfo.FindSystemTimeZoneById("CET"));
            // Als "Lokale Zeit" (entspricht Europe/Berlin)
            DateTime ret = new(2000, 1, 1, 0, 0, 0, DateTimeKind.Local); //erstellt ein neues DateTime Objekt ohne Tagesinformationen
            ret = ret.AddTicks(helper.TimeOfDay.Ticks); // übernimmt Stunden, Minuten, Sekunden aus "helper" als neue Ticks
            return ret;
        }

        /// <summary>
        /// Reloads the saved addresses and postcodes while online, then restores the current pick
        /// by its Item_ID.
        /// </summary>
        [RelayCommand]
        private async Task SyncAdressen()
        {
            // Returns at once when _exclusiveAction is taken, so this command does not overlap
            // with the other commands that use it.
            if (!_exclusiveAction.Wait(0)) return;
            WeakReferenceMessenger.Default.Send(new DataObjects.Messages.SpulennummerEntyFocusMessage(DataObjects.Messages.FocusChange.Unfocus));
            ShowLoadingView = true;

            try
            {
                if (ConnectionChecker.IsConnected)
                {
                    ErrorMessage = "";
                    ErrorMessageTitle = "";
                    // The ID is remembered because InitAbholadressen creates new objects, so the
                    // old reference can't be found again.
                    var currentAddressId = AbholadresseSelected?.Item_ID;
                    using (var scope = serviceScopeFactory.CreateScope())
                    {
                        var usercontext = scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>();
                        try
                        {
                            await usercontext.AbholadresseKonfiguration.PullAsync();
                        }
                        catch
                        {
                            //falls nicht online muss das erste pull fehlschlagen, dennoch reichen die offline daten für den weiteren Ablauf aus
                        }
                        // Unlike the pull above, this one is not guarded. An error propagates out
                        // of the command, and the finally block still hides the loading view and
                        // releases _exclusiveAction.
                        await postcontext.PullPostleitzahl();
                        AbholadresseKonfigurationItems.ReplaceAll(await usercontext.AbholadresseKonfiguration.ToListAsync());
                    }
                    InitAbholadressen();
                    // Selecting the new object refills the form from the refreshed data. If the
                    // address is gone or nothing was picked, the selection becomes null.
                    AbholadresseSelected = Abholadressen.SingleOrDefault(x => x.Item_ID == currentAddressId);
                }
                else
                {
                    ErrorMessageTitle = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_KeineInternetverbindung_Titel;
                    ErrorMessage = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_KeineInternetverbindung_Abholadressen;
                }
            }
            finally
            {
                ShowLoadingView = false;
                _exclusiveAction.Release();
            }
        }

        /// <summary>
        /// Asks for location permission, reads the current placemark and fills street, house
        /// number, PLZ, place and country from it. It also counts refused permissions in
        /// GlobalData.StandortDenyCount.
        /// </summary>
        [RelayCommand]
        private async Task Standort()
        {
            if (!_exclusiveAction.Wait(0)) return;
            WeakReferenceMessenger.Default.Send(new DataObjects.Messages.SpulennummerEntyFocusMessage(DataObjects.Messages.FocusChange.Unfocus));
            try
            {
                var status = await standortService.CheckAndRequestLocationPermission();
                if (status == PermissionStatus.Granted)
                {
                    ShowLoadingView = true;

                    // Waits for at most 5 seconds. A null result or a missing placemark leads to
                    // the "not determined" message below.
                    var loc = await standortService.GetCurrentStandortAsync(TimeSpan.FromSeconds(5), true);

                    var standort = loc?.Placemark;

                    if (standort is null)
                    {
                        ErrorMessageTitle = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_Titel;
                        ErrorMessage = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_NichtErmittelt;
                    }
                    else
                    {
                        ErrorMessage = "";
                        ErrorMessageTitle = "";
                        // Setting these fields also clears any chosen saved address through
                        // ResetAbholadresseSelected.
                        Strasse = standort.Thoroughfare;
                        Hausnr = standort.SubThoroughfare;

                        // The country code is passed as landId, and LoadAddressData compares it
                        // with the Item_ID of the countries.
                        await LoadAddressData(standort.PostalCode, standort.Locality, standort.CountryCode);
                    }

                    // Permission was granted, so the deny counter restarts at 0, even when no
                    // placemark was found.
                    GlobalData.StandortDenyCount = 0;
                    GlobalData.SaveProperties();
                }
                else
                {
                    ErrorMessageTitle = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_Titel;
                    ErrorMessage = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_OrtungsdiensteEinschalten;
                    // The count and the reset are both saved at once via SaveProperties.
                    GlobalData.StandortDenyCount++;
                    GlobalData.SaveProperties();
                }

                ShowLoadingView = false;
            }
            catch (FeatureNotSupportedException)
            {
                ErrorMessageTitle = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_Titel;
                ErrorMessage = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_GeraetNichtUnterstuetzt;

                ShowLoadingView = false;
            }
            catch (FeatureNotEnabledException)
            {
                ErrorMessageTitle = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_Titel;
                ErrorMessage = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_OrtungsdiensteEinschalten;

                ShowLoadingView = false;
            }
            catch (Exception ex)
            {
                ErrorMessageTitle = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_Titel;
                ErrorMessage = Services.LanguageService.Sprache.FreimeldungAbholanschrift_Error_Standortermittlung_NichtErmittelt;

                System.Diagnostics.Debug.WriteLine($"StandortError: {ex.Message} : {ex.StackTrace}");

                ShowLoadingView = false;
            }

            _exclusiveAction.Release();
        }

        /// <summary>
        /// Validates the form. On success it stores the address, together with data from the picked
        /// saved address, in GlobalData and opens FreimeldungAbholzeitenPage.
        /// </summary>
        [RelayCommand]
        private async Task Weiter(object obj)
        {
            if (!_exclusiveAction.Wait(0)) return;
            ShowLoadingView = true;
            WeakReferenceMessenger.Default.Send(new DataObjects.Messages.SpulennummerEntyFocusMessage(DataObjects.Messages.FocusChange.Unfocus));

            // Flags are cleared first so that only the errors of this run stay highlighted.
            Firma1ValidationError = false;
            StrasseValidationError = false;
            PLZValidationError = false;
            OrtValidationError = false;
            LandValidationError = false;

            if (Validate())
            {
                // Land cannot be null here, because Validate fails when it is. It is still marked
                // with ! since the MemberNotNullWhen attribute does not list Land.
                GlobalData.FreimeldungAbholadresse = new()
                {
                    Firma1 = Firma1,
                    Firma2 = Firma2,
                    Land = new()
                    {
                        ID = Land!.Item_ID,
                        Bezeichnung = Land.Bezeichnung
                    },
                    Ort = LocalOrt,
                    PLZ = PLZ,
                    Strasse = Strasse,
                    Hausnr = Hausnr,
                    AbholzeitMontagBisDonnerstagVon = AbholadresseSelected?.AbholzeitMontagBisDonnerstagVon?.TimeOfDay,
                    AbholzeitMontagBisDonnerstagBis = AbholadresseSelected?.AbholzeitMontagBisDonnerstagBis?.TimeOfDay,
                    AbholzeitFreitagVon = AbholadresseSelected?.AbholzeitFreitagVon?.TimeOfDay,
                    AbholzeitFreitagBis = AbholadresseSelected?.AbholzeitFreitagBis?.TimeOfDay,
                    AnsprechpartnerName = AbholadresseSelected?.AnsprechpartnerName,
                    AnsprechpartnerEmail = AbholadresseSelected?.AnsprechpartnerEmail,
                    AnsprechpartnerTelefon = AbholadresseSelected?.AnsprechpartnerTelefon,
                    LadehilfeVorhanden = AbholadresseSelected is not null ? AbholadresseSelected.Ladehilfe != null : null,
                    Ladehilfe = AbholadresseSelected?.Ladehilfe,
                    Bemerkung = AbholadresseSelected?.Bemerkung,
                    AbholadresseId = AbholadresseSelected?.Item_ID,
                    AbholadresseSpeichern = AbholadresseSpeichern
                };
                // Saved before navigating, so InitializeAsync can restore the entry, including
                // AbholadresseId, when the page appears again.
                GlobalData.SaveProperties();

                await NavigationService.GoToAsync(nameof(FreimeldungAbholzeitenPage));
            }

            ShowLoadingView = false;
            _exclusiveAction.Release();
        }

        /// <summary>
        /// Collects every failed rule into one message, one "- " line per rule, and sets the field
        /// flags. It returns true only when no rule failed.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Firma1), nameof(LocalOrt), nameof(PLZ), nameof(Strasse))]
        private bool Validate()
        {
            var errormessage = "";

            //Firma1      ->      1-40
            if (string.IsNullOrWhiteSpace(Firma1))
            {
                // The Firma1 rules come first, so they need no leading newline.
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_FirmaNameErforderlich}";
                Firma1ValidationError = true;
            }
            else if (Firma1.Length > 40)
            {
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_FirmaNameZuLang}";
                Firma1ValidationError = true;
            }

            //Firma2      ->      0-40
            if (!string.IsNullOrWhiteSpace(Firma2) && Firma2.Length > 40)
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_FirmaNameZuLang}";
            }

            //Strasse, Hausnummer      ->      1-40
            if (string.IsNullOrWhiteSpace(Strasse))
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_StrasseErforderlich}";
                StrasseValidationError = true;
            }
            // Street and house number together, joined by a space, may not exceed 40 characters.
            // Example: a 35-character street plus "12a/b" gives 35 + 1 + 5 = 41, which fails. This
            // rule, like the house number rule below, sets no flag.
            if ((Strasse + " " + Hausnr).Length > 40)
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_StrasseHausnummerZuLang}";
            }
            if (!string.IsNullOrEmpty(Hausnr) && Hausnr.Length > 9)
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_HausnummerZuLang}";
            }

            if (Land == null)
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_LandErforderlich}";
                LandValidationError = true;
            }

            //PLZ      ->      DE:     1-5     Rest:   1-10
            if (string.IsNullOrWhiteSpace(PLZ))
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_PLZErforderlich}";
                PLZValidationError = true;
            }
            else if (Land?.Item_ID == "DE" && PLZ.Length > 5)
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_PLZZuLangDe}";
                PLZValidationError = true;
            }
            else if (Land?.Item_ID != "DE" && PLZ.Length > 10)
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_PLZZuLang}";
                PLZValidationError = true;
            }
            else if (Land?.Item_ID == "DE" && !PLZ!.All(char.IsDigit))
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_PLZNumerisch}";
                PLZValidationError = true;
            }

            // Example: a place typed by hand that is not in Postleitzahlen still passes, as long
            // as it is non-blank and at most 40 characters.
            if (string.IsNullOrWhiteSpace(LocalOrt))
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_OrtErforderlich}";
                OrtValidationError = true;
            }
            else if (LocalOrt.Length > 40)
            {
                if (errormessage.Length > 0) errormessage += "\n";
                errormessage = $"{errormessage}- {Services.LanguageService.Sprache.FreimeldungAbholanschrift_Validation_OrtZuLang}";
                OrtValidationError = true;
            }

            // The title is set only together with the joined message; a valid form clears both,
            // which hides the error area.
            if (errormessage.Length > 0)
            {
                ErrorMessageTitle = Services.LanguageService.Sprache.Validation_Fehler;
                ErrorMessage = errormessage;
                return false;
            }
            else
            {
                ErrorMessage = "";
                ErrorMessageTitle = "";
                return true;
            }
        }

        /// <summary>
        /// Runs for PLZ values the user types; async void, so OnPLZChanged continues before the
        /// query finishes.
        /// </summary>
        private async void ChangePlz()
        {
            // One row is returned for each place and country pair that has this PLZ.
            Postleitzahlen.ReplaceRange(await postcontext.Postleitzahl.Where(x => x.PLZ == PLZ).ToListAsync());

            // With exactly one row, the place is picked and the country is narrowed to that row's
            // country. Setting SelectedOrt also runs ChangeOrt before the lines below refine
            // Laender and Land.
            if (Postleitzahlen.Count == 1)
            {
                SelectedOrt = Postleitzahlen.First();
                Laender.ReplaceRange(LandKonfigurationItems.Where(x => Postleitzahlen.Any(y => y.Land_ID == x.Item_ID && y.Ort == SelectedOrt?.Ort)));
                Land = Laender.SingleOrDefault(x => x.Item_ID == Postleitzahlen.First().Land_ID);
            }
            else if (Postleitzahlen.Count == 0)
            {
                SelectedOrt = null;
                Laender.ReplaceRange(LandKonfigurationItems.Where(x => Postleitzahlen.Any(y => y.Land_ID == x.Item_ID && y.Ort == SelectedOrt?.Ort)));
                Land = null;
            }

            OnPropertyChanged(nameof(IsLandEnabled));
            OnPropertyChanged(nameof(IsOrtEnabled));
        }

        /// <summary>
        /// Narrows the countries to those having a row for the picked place. Land is chosen
        /// automatically only when exactly one remains; otherwise it is null.
        /// </summary>
        private void ChangeOrt()
        {
            Laender.ReplaceRange(LandKonfigurationItems.Where(x => Postleitzahlen.Any(y => y.Land_ID == x.Item_ID && y.Ort == SelectedOrt?.Ort)));
            Land = Laender.Count == 1 ? Laender.First() : null;
            OnPropertyChanged(nameof(IsLandEnabled));
            OnPropertyChanged(nameof(IsOrtEnabled));
        }

        /// <summary>
        /// Fills PLZ, place and country from outside values (a stored entry, a saved address or a
        /// placemark), with the change handlers held back by BlockPlzOrtChange.
        /// </summary>
        async Task LoadAddressData(string plz, string ort, string landId)
        {
            // Returns without doing anything when another load still holds the semaphore after 500
            // ms.
            if (!await addressDataSemaphore.WaitAsync(500)) return;
            BlockPlzOrtChange = true;

            try
            {
                Postleitzahlen.ReplaceRange(await postcontext.Postleitzahl.Where(x => x.PLZ == plz).ToListAsync());

                // With a single row, that row becomes the place whatever ort says, but the country
                // list is filtered by the given ort.
                if (Postleitzahlen.Count == 1)
                {
                    PLZ = plz;
                    SelectedOrt = Postleitzahlen.First();
                    Laender.ReplaceRange(LandKonfigurationItems.Where(x => Postleitzahlen.Any(y => y.Land_ID == x.Item_ID && y.Ort == ort)));
                    Land = Laender.SingleOrDefault(x => x.Item_ID == landId);
                }
                else
                {
                    PLZ = plz;
                    if (!string.IsNullOrEmpty(ort))
                    {
                        SelectedOrt = Postleitzahlen.SingleOrDefault(x => x.Ort == ort);
                        Laender.ReplaceRange(LandKonfigurationItems.Where(x => Postleitzahlen.Any(y => y.Land_ID == x.Item_ID && y.Ort == SelectedOrt?.Ort)));
                        // Example: when the place exists in two countries, landId decides; a
                        // landId that matches neither leaves Land null.
                        Land = Laender.Count == 1 ? Laender.First() : Laender.SingleOrDefault(x => x.Item_ID == landId);
                    }
                    else
                    {
                        // Without a place name, the place and country choices are cleared, while
                        // the PLZ is kept.
                        SelectedOrt = null;
                        Laender.ReplaceRange([]);
                        Land = null;
                    }
                }

                // Notified by hand, because the collection changes above do not raise these
                // derived properties.
                OnPropertyChanged(nameof(IsLandEnabled));
                OnPropertyChanged(nameof(IsOrtEnabled));
            }
            finally
            {
                // Cleared in finally so that, even after a failed query, user edits again run
                // ChangePlz and the other handlers.
                BlockPlzOrtChange = false;
                addressDataSemaphore.Release();
            }
        }

        //vvvv partial methods vvvv

        partial void OnAbholadresseSelectedChanged(AbholadresseKonfiguration? value)
        {
            // Clearing the pick (null) leaves the form fields as they are; only the notification
            // below runs.
            if (value is not null)
            {
                // While this flag is true, ResetAbholadresseSelected leaves the selection alone,
                // so the field writes below do not clear the address they come from.
                // LoadAddressData is not awaited, so the flag is already false again once that
                // call first yields; its later changes run under BlockPlzOrtChange, which keeps
                // them from clearing the selection too.
                SetAbholadresseSelected = true;
                Firma1 = value?.AdresseName;
                Firma2 = value?.AdresseNameZusatz;
                Strasse = value?.Strasse;
                Hausnr = value?.Hausnummer;
                AbholadresseSpeichern = false;
                // The address's Land is passed as landId, so it is matched against the Item_ID of
                // the countries. This call is not awaited.
                _ = LoadAddressData(value?.PLZ!, value?.Ort!, value?.Land!);
                SetAbholadresseSelected = false;
            }

            // IsAbholadresseSelected is computed, so its change has to be raised here.
            OnPropertyChanged(nameof(IsAbholadresseSelected));
        }

        partial void OnFirma1Changed(string? value)
        {
            // Each direct edit of company, street or house number drops the chosen saved address.
            ResetAbholadresseSelected();
        }

        partial void OnFirma2Changed(string? value)
        {
            ResetAbholadresseSelected();
        }

        partial void OnStrasseChanged(string? value)
        {
            ResetAbholadresseSelected();
        }

        partial void OnHausnrChanged(string? value)
        {
            ResetAbholadresseSelected();
        }
        partial void OnPLZChanged(string? value)
        {
            // PLZ writes from LoadAddressData skip the lookup and keep the saved address, because
            // that method fills the lists itself.
            if (!BlockPlzOrtChange)
            {
                ChangePlz();
                ResetAbholadresseSelected();
            }
        }

        partial void OnSelectedOrtChanged(Models.Postleitzahl? value)
        {
            if (!BlockPlzOrtChange)
            {
                // Only a place picked by the user narrows the countries here; LoadAddressData sets
                // Laender and Land on its own.
                ChangeOrt();
            }
            // The place text always follows the picked row, and a null row clears it.
            if (LocalOrt != value?.Ort)
            {
                LocalOrt = value?.Ort;
            }
        }

        partial void OnLocalOrtChanged(string? value)
        {
            // A typed name selects the matching postcode row; with no match, SelectedOrt becomes
            // null.
            if (SelectedOrt?.Ort != value)
            {
                SelectedOrt = Postleitzahlen.SingleOrDefault(x => x.Ort == value);
            }

            if (!BlockPlzOrtChange)
            {
                ResetAbholadresseSelected();
            }
        }

        partial void OnLandChanged(LandKonfiguration? value)
        {
            // Only a country picked by the user drops the chosen saved address; the writes from
            // LoadAddressData do not.
            if (!BlockPlzOrtChange)
            {
                ResetAbholadresseSelected();
            }
        }
    }
}
