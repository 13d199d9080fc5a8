/*
 * Drives a page where the user picks a client (Auftraggeber) from the locally stored customer
 * configurations and enters a contact person's name, e-mail and phone. When the page appears,
 * InitializeAsync tries to pull the KundeKonfiguration table, reads the local rows, fills the
 * sorted Kunden list and prefills the fields from values already held in GlobalData. The Weiter
 * command runs Validate, which sets the per-field error flags and a combined error message. When
 * the input is valid, it stores the input in GlobalData, saves it and navigates to the pickup
 * address page.
 */
using qualanor.aldariaMaui.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Datasync.Client.Offline;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels
{
    public partial class FreimeldungAuftraggeberAnsprechpartnerPageViewModel : ViewModelBase
    {
        public KundeKonfiguration AuftraggeberSelected
        {
            get => _auftraggeberSelected;
            set => SetProperty(ref _auftraggeberSelected, value);
        }
        private KundeKonfiguration _auftraggeberSelected;

        public string AnsprechpartnerName
        {
            get => _ansprechpartnerName;
            set => SetProperty(ref _ansprechpartnerName, value);
        }
        private string _ansprechpartnerName;

        public string AnsprechpartnerEmail {
            get => _ansprechpartnerEmail;
            set => SetProperty(ref _ansprechpartnerEmail, value);
        }
        private string _ansprechpartnerEmail;

        public string AnsprechpartnerTelefon {
            get => _ansprechpartnerTelefon;
            set => SetProperty(ref _ansprechpartnerTelefon, value);
        }
        private string _ansprechpartnerTelefon;

        /// <summary>
        /// The four validation flags are only set to true by Validate. They are cleared again at
        /// the start of both InitializeAsync and Weiter, so each check begins with no field marked.
        /// </summary>
        public bool AuftraggeberValidationError
        {
            get => _auftraggeberValidationError;
            set => SetProperty(ref _auftraggeberValidationError, value);
        }
        private bool _auftraggeberValidationError;
        public bool AnsprechpartnerNameValidationError
        {
            get => _ansprechpartnerNameValidationError;
            set => SetProperty(ref _ansprechpartnerNameValidationError, value);
        }
        private bool _ansprechpartnerNameValidationError;
        public bool AnsprechpartnerEmailValidationError
        {
            get => _ansprechpartnerEmailValidationError;
            set => SetProperty(ref _ansprechpartnerEmailValidationError, value);
        }
        private bool _ansprechpartnerEmailValidationError;
        public bool AnsprechpartnerTelefonValidationError {
            get => _ansprechpartnerTelefonValidationError;
            set => SetProperty(ref _ansprechpartnerTelefonValidationError, value);
        }
        private bool _ansprechpartnerTelefonValidationError;

        /// <summary>
        /// Bound list of selectable clients; InitKunden refills it from KundeKonfigurationItems
        /// after each load.
        /// </summary>
        public ObservableRangeCollection<KundeKonfiguration> Kunden { get; }

        /// <summary>
        /// Each of these expression-bodied texts builds a new LocalizedString on every read, from
        /// the current entry in LanguageService.Sprache plus the matching key name.
        /// </summary>
        public LocalizedString AuftraggeberText => de.brasavik.qualanor.aldaria.mobile.Utilities.LocalizedString.Set(de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Auftraggeber, "Sprache.FreimeldungAuftraggeberAnsprechpartner_Auftraggeber");
        public LocalizedString AuftraggeberTitelText => de.brasavik.qualanor.aldaria.mobile.Utilities.LocalizedString.Set(de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_AuftraggeberTitel, "Sprache.FreimeldungAuftraggeberAnsprechpartner_AuftraggeberTitel");
        public LocalizedString AnsprechpartnerText => de.brasavik.qualanor.aldaria.mobile.Utilities.LocalizedString.Set(de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Ansprechpartner, "Sprache.FreimeldungAuftraggeberAnsprechpartner_Ansprechpartner");
        public LocalizedString NamePlaceholder => de.brasavik.qualanor.aldaria.mobile.Utilities.LocalizedString.Set(de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Placeholder_Name, "Sprache.FreimeldungAuftraggeberAnsprechpartner_Placeholder_Name");
        public LocalizedString RufnummerPlaceholder => de.brasavik.qualanor.aldaria.mobile.Utilities.LocalizedString.Set(de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Placeholder_Rufnummer, "Sprache.FreimeldungAuftraggeberAnsprechpartner_Placeholder_Rufnummer");
        public LocalizedString EMailPlaceholder => de.brasavik.qualanor.aldaria.mobile.Utilities.LocalizedString.Set(de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Placeholder_EMail, "Sprache.FreimeldungAuftraggeberAnsprechpartner_Placeholder_EMail");

        public LocalizedString WeiterText => de.brasavik.qualanor.aldaria.mobile.Utilities.LocalizedString.Set(de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.Weiter, "Sprache.Weiter");

        private readonly IServiceScopeFactory serviceScopeFactory;
        /// <summary>
        /// Rows read from the local KundeKonfiguration table on the last load; it starts as an
        /// empty list, so Kunden stays empty until a load has finished.
        /// </summary>
        private ICollection<KundeKonfiguration> KundeKonfigurationItems = new List<KundeKonfiguration>();
        public FreimeldungAuftraggeberAnsprechpartnerPageViewModel(IServiceScopeFactory serviceScopeFactory, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData) : base(navigationService, connectionChecker, globalData)
        {
            // The resource lookup sits inside a lambda, so the title string is fetched when the
            // LocalizedString evaluates it rather than once here.
            Title = new LocalizedString(() => de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.LocalizationResourceManager.GetString("FreimeldungAuftraggeberAnsprechpartner_Titel"));
            Kunden = new ObservableRangeCollection<KundeKonfiguration>();
            this.serviceScopeFactory = serviceScopeFactory;
        }
        /// <summary>
        /// Any exception from loading is caught and discarded here, so the page stays with whatever
        /// state InitializeAsync had reached when it stopped.
        /// </summary>
        [RelayCommand]
        public async Task Appearing()
        {
            try
            {
                await InitializeAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The order matters: flags are reset, the table is synced and read, Kunden is filled, and
        /// only then is a selection looked up in Kunden.
        /// </summary>
        protected async Task InitializeAsync()
        {
            ErrorMessage = "";
            ErrorMessageTitle = "";
            AuftraggeberValidationError = false;
            AnsprechpartnerNameValidationError = false;
            AnsprechpartnerEmailValidationError = false;
            AnsprechpartnerTelefonValidationError = false;
            // The scope, and with it the database context, lives only for this load and is
            // disposed before the list and fields are set.
            using (var scope = serviceScopeFactory.CreateScope())
            {
                //Laden der relevanten Tabellen
                var usercontext = scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>();
                try
                {
                    // Starts with an object so the IsSuccessful check below has something to read
                    // even when PullAsync throws before assigning.
                    PullResult kundeKonfig = new PullResult();
                    try
                    {
                        // A pull that throws is ignored, one that fails only logged. The list is still read from
                        // the local table below, holding whatever rows it already has.
                        kundeKonfig = await usercontext.KundeKonfiguration.PullAsync();
                    }
                    catch (Exception)
                    {

                    }
                    if (!kundeKonfig.IsSuccessful)
                    {
                        Console.WriteLine("KundenKonfigurationen failed!");

                    }
                }
                catch
                {
                    Console.WriteLine("Keine KundenKonfigurationen!");
                }

                // Reads the local table into memory whether or not the pull above worked.
                KundeKonfigurationItems = await usercontext.KundeKonfiguration.ToListAsync();
            }

            InitKunden();
            //setzen der Werte, falls bereits einmal eingegeben
            var initial = GlobalData.FreimeldungAuftraggeberAnsprechpartner;
            // Each field takes the first non-null value from this page's saved entry, then the
            // pickup address entry, then the current user's details. For example, with nothing
            // saved on either page, the name comes from FriendlyName. Only null falls through, so
            // an empty string that was saved earlier stays empty.
            AnsprechpartnerName = initial?.AnsprechpartnerName ?? GlobalData.FreimeldungAbholadresse?.AnsprechpartnerName ?? GlobalData.CurrentUserDetails.FriendlyName;
            AnsprechpartnerEmail = initial?.AnsprechpartnerEmail ?? GlobalData.FreimeldungAbholadresse?.AnsprechpartnerEmail ?? GlobalData.CurrentUserDetails.EMail;
            AnsprechpartnerTelefon = initial?.AnsprechpartnerTelefon ?? GlobalData.FreimeldungAbholadresse?.AnsprechpartnerTelefon ?? GlobalData.CurrentUserDetails.Telefon;

            // Restores the client saved earlier by matching both Firma and Kundennummer. If no row
            // matches, the first client by Bezeichnung is taken, or null when the list is empty.
            // SingleOrDefault throws if two rows share the same pair, and Appearing swallows that
            // exception.
            AuftraggeberSelected = Kunden.SingleOrDefault(x => x.Firma == GlobalData.FreimeldungAuftraggeberAnsprechpartner?.AuftraggeberFirma && x.Kundennummer == GlobalData.FreimeldungAuftraggeberAnsprechpartner?.AuftraggeberKundennummer) ?? Kunden.FirstOrDefault();
        }

        private void InitKunden()
        {
            // Replaces the whole contents in one call, sorted ascending by Bezeichnung.
            Kunden.ReplaceRange(KundeKonfigurationItems.OrderBy(x => x.Bezeichnung).ToList());
        }
  

        /// <summary>
        /// Exposed as WeiterCommand by the RelayCommand attribute. The guard makes a second tap
        /// return at once while a run is still in progress.
        /// </summary>
        [RelayCommand]
        async Task Weiter(object obj)
        {
            //blockieren von zweifacher Ausführung
            if (!_exclusiveAction.Wait(0)) return;

            //Entry unfocusen
            WeakReferenceMessenger.Default.Send(new SpulennummerEntyFocusMessage(FocusChange.Unfocus));

            //init
            ErrorMessage = "Reset";
            // The error texts are first set to a placeholder and then cleared, so on every run
            // they pass through a non-empty value before ending empty.
            ErrorMessageTitle = "Reset";
            ErrorMessage = "";
            ErrorMessageTitle = "";
            AuftraggeberValidationError = false;
            AnsprechpartnerNameValidationError = false;
            AnsprechpartnerEmailValidationError = false;
            AnsprechpartnerTelefonValidationError = false;

            //inhaltliche Prüfung
            if (Validate())
            {
                //Aktualisieren der gespeicherten Properties
                GlobalData.FreimeldungAuftraggeberAnsprechpartner = new FreimeldungAuftraggeberAnsprechpartner()
                {
                    AuftraggeberKundennummer = AuftraggeberSelected.Kundennummer,
                    AuftraggeberFirma = AuftraggeberSelected.Firma,
                    AnsprechpartnerName = AnsprechpartnerName,
                    AnsprechpartnerEmail = AnsprechpartnerEmail,
                    AnsprechpartnerTelefon = AnsprechpartnerTelefon
                };
                // Persists the new entry before navigating, so it is already stored when the next
                // page opens.
                GlobalData.SaveProperties();

                await NavigationService.GoToAsync("FreimeldungAbholanschriftPage");

            }
            // Released on both the valid and the invalid path, so the command can run again after
            // a failed check.
            _exclusiveAction.Release();
        }

        /// <summary>
        /// Checks every field rather than stopping at the first error. It sets the matching flag
        /// and appends one line "- &lt;text&gt;" per problem, joined by line breaks. For example,
        /// an empty name and a 25-character phone number give two lines, set both flags and return
        /// false. With no problem it returns true and leaves the messages as Weiter cleared them.
        /// </summary>
        private bool Validate()
        {
            string errorMessage = "";
            if (AuftraggeberSelected == null)
            {
                errorMessage += $"- {de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Validation_AuftraggeberErforderlich}";
                AuftraggeberValidationError = true;
            }
            if (string.IsNullOrWhiteSpace(AnsprechpartnerName))
            {
                if (errorMessage.Length > 0) errorMessage += "\n";
                errorMessage += $"- {de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Validation_AnsprechpartnerNameErforderlich}";
                AnsprechpartnerNameValidationError = true;
            }
            else if (AnsprechpartnerName.Length > 40)
            {
                if (errorMessage.Length > 0) errorMessage += "\n";
                errorMessage += $"- {de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Validation_AnsprechpartnerNameZuLang}";
                AnsprechpartnerNameValidationError = true;
            }
            if (string.IsNullOrWhiteSpace(AnsprechpartnerEmail))
            {
                if (errorMessage.Length > 0) errorMessage += "\n";
                errorMessage += $"- {de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Validation_AnsprechpartnerEmailErforderlich}";
                AnsprechpartnerEmailValidationError = true;
            }
            else
            {
                // The length check and the format check are independent, so an e-mail over 60
                // characters that also fails the pattern adds two lines.
                if (AnsprechpartnerEmail.Length > 60)
                {
                    if (errorMessage.Length > 0) errorMessage += "\n";
                    errorMessage += $"- {de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Validation_AnsprechpartnerEmailZuLang}";
                    AnsprechpartnerEmailValidationError = true;
                }

                string regex = @"^([a-zA-Z0-9!#$%&'*+\-/=?^_`{|}~]+\.)*[a-zA-Z0-9!#$%&'*+\-/=?^_`{|}~]+@([a-zA-Z0-9][a-zA-Z0-9\-]*\.)([a-zA-Z0-9\-]+\.)*[a-zA-Z0-9][a-zA-Z0-9\-]*[a-zA-Z0-9]$";
                if (!Regex.IsMatch(AnsprechpartnerEmail, regex))
                {
                    if (errorMessage.Length > 0) errorMessage += "\n";
                    errorMessage += $"- {de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Validation_AnsprechpartnerEmailUngueltig}";
                    AnsprechpartnerEmailValidationError = true;
                }
            }
            if (string.IsNullOrWhiteSpace(AnsprechpartnerTelefon))
            {
                if (errorMessage.Length > 0) errorMessage += "\n";
                errorMessage += $"- {de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Validation_AnsprechpartnerTelefonErforderlich}";
                AnsprechpartnerTelefonValidationError = true;
            }
            else if (AnsprechpartnerTelefon.Length > 20)
            {
                if (errorMessage.Length > 0) errorMessage += "\n";
                errorMessage += $"- {de.brasavik.qualanor.aldaria.mobile.Services.LanguageService.Sprache.FreimeldungAuftraggeberAnsprechpartner_Validation_AnsprechpartnerTelefonZuLang}";
                AnsprechpartnerTelefonValidationError = true;
            }

            // Title and message are only written when at least one check failed.
            if (errorMessage.Length > 0)
            {
                ErrorMessageTitle = "Validierungsfehler:";
                ErrorMessage = errorMessage;
                return false;
            }
            return true;
        }
    }
}
