/*
 * View model for a page that books how much material was taken from a spool. Navigation fills its
 * spool and project fields through ApplyQueryAttributes, and Appearing pulls the server's
 * MaterialverbrauchMessage rows into the local store. Buchen checks the entered amount with
 * Validate, then builds and signs a MaterialverbrauchMessage and saves it locally. It pushes the
 * booking when a connection is reported, or warns when there is none, and then navigates back. The
 * semaphore _exclusiveAction keeps a second Buchen call from overlapping one that is still
 * running.
 */
namespace de.brasavik.qualanor.aldaria.mobile.ViewModels
{
    using System;
    using System.Collections.Generic;
    using CommunityToolkit.Datasync.Client;
    using CommunityToolkit.Datasync.Client.Offline;
    using CommunityToolkit.Maui.Core.Extensions;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;
    using CommunityToolkit.Maui.Extensions;
    using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
    using de.brasavik.qualanor.aldaria.mobile.Services;
    using de.brasavik.qualanor.aldaria.mobile.Utilities;
    using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
    using Microsoft.Maui.Controls;
    using global::qualanor.aldariaMaui.Services;
    using de.brasavik.qualanor.aldaria.mobile.Models;
    using System.Threading.Tasks;
    using System.Security.Cryptography;

    public partial class SpuleninfoVerbrauchPageViewModel
         : ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Set only from the "item" navigation entry, and only when that entry has this type.
        /// </summary>
        [ObservableProperty]
        private SpuleninfoPageViewModel.SpuleninfoVerbrauchData spuleninfoVerbrauchData;
        [ObservableProperty]
        private string material;
        [ObservableProperty]
        private string materialIndBez;
        [ObservableProperty]
        private decimal? lieferlaenge;
        /// <summary>
        /// The remaining spool length, which Validate uses as the upper limit for a booking.
        /// </summary>
        [ObservableProperty]
        private decimal? restlaenge;
        [ObservableProperty]
        private Guid? projekt_ID;
        [ObservableProperty]
        private string projektbezeichnung;
        /// <summary>
        /// The raw text of the entered consumption, kept as a string so Validate can report empty
        /// or non-numeric input before Buchen parses it.
        /// </summary>
        [ObservableProperty]
        private string verbrauch;
        /// <summary>
        /// Set to true by Validate on any consumption error, and cleared at the start of each
        /// Buchen run and each initialization.
        /// </summary>
        [ObservableProperty]
        private bool verbrauchValidationError;
        [ObservableProperty]
        private string bewegungsnummer;
        [ObservableProperty]
        private string spulennummer;
        /// <summary>
        /// Set to true when the query contains a "projekttab" key, whatever its value. It is never
        /// set to false while any of the eight keys is missing.
        /// </summary>
        [ObservableProperty]
        private bool? projekttab;


        /// <summary>
        /// Computed from ErrorMessage with no notification of its own, so code that changes the
        /// message raises HasError itself.
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(this.ErrorMessage);

        public LocalizedString MaterialText => LocalizedString.Set(LanguageService.Sprache.SpuleninfoVerbrauch_Material);
        public LocalizedString LieferlaengeText => LocalizedString.Set(LanguageService.Sprache.SpuleninfoVerbrauch_Lieferlaenge);
        public LocalizedString MeterText => LocalizedString.Set(LanguageService.Sprache.SpuleninfoVerbrauch_Meter);
        public LocalizedString RestlaengeText => LocalizedString.Set(LanguageService.Sprache.SpuleninfoVerbrauch_Restlaenge);
        public LocalizedString MaterialverbauchProjektText => LocalizedString.Set(LanguageService.Sprache.SpuleninfoVerbrauch_MaterialverbauchProjekt);
        public LocalizedString VerbrauchbuchenText => LocalizedString.Set(LanguageService.Sprache.SpuleninfoVerbrauch_Verbrauchbuchen);
        public LocalizedString Placeholder_VerbrauchMText => LocalizedString.Set(LanguageService.Sprache.SpuleninfoVerbrauch_Placeholder_VerbrauchM);
      
        private readonly AppDbContext context;
        private readonly IAlertService alertService;


        public SpuleninfoVerbrauchPageViewModel(AppDbContext context,
                                     IAlertService alertService,
                                     NavigationService navigationService,
                                     IConnectionChecker connectionChecker,
                                     GlobalData globalData)
                                    : base(navigationService, connectionChecker, globalData)
        {
            // The title is passed as a function rather than a fixed string.
            this.Title = new LocalizedString(() => LanguageService.LocalizationResourceManager.GetStringName(LanguageService.Sprache.SpuleninfoVerbrauch_Titel)); 
            this.context = context;
            this.alertService = alertService;
        }


        [RelayCommand]
        public async Task Appearing()
        {
            try
            {
                await this.InitializeAsync();
                // The focus request for the spool number entry is sent only after initialization
                // has finished.
                WeakReferenceMessenger.Default.Send(new SpulennummerEntyFocusMessage(FocusChange.Focus));

            }
            catch (Exception)
            {
            }
        }


        protected async Task InitializeAsync()
        {
            // Clears any error left from an earlier visit to the page.
            this.ErrorMessage = "";
            this.ErrorMessageTitle = "";
            this.VerbrauchValidationError = false;

            try
            {
                // Brings server rows into the local store. A failed pull is ignored, so the page
                // still opens without a connection.
                await this.context.MaterialverbrauchMessage.PullAsync();
            }
            catch (Exception)
            {
            }
        }


        [RelayCommand]
        private async Task Buchen(object obj)
        {
            // Ein zweiter Buchungsversuch wird ignoriert, solange der erste noch läuft.
            if (!this._exclusiveAction.Wait(0))
            {
                return;
            }

            try
            {
                // Setting a non-empty value before clearing makes both properties change even when
                // they were already empty, so bound views see the reset.
                ErrorMessage = "Reset";
                ErrorMessageTitle = "Reset";
                this.ErrorMessage = "";
                this.ErrorMessageTitle = "";
                this.VerbrauchValidationError = false;
                OnPropertyChanged("HasError");

                // The booking is created only after Validate passes. Otherwise the page stays open
                // and shows the error text.
                if (this.Validate())
                {
                    this.ShowLoadingView = true;

                    // Each booking gets a new Guid. Validate has already made sure decimal.Parse
                    // below succeeds, and both use the current culture.
                    var materialverbrauch = new MaterialverbrauchMessage(Guid.NewGuid())
                    {
                        Bewegungsnummer = this.Bewegungsnummer,
                        Datum = DateTimeOffset.Now,
                        Projekt_ID = this.Projekt_ID,
                        Spulennummer = this.Spulennummer,
                        User_SID = GlobalData.CurrentUserDetails.User_SID,
                        Verbrauch = decimal.Parse(this.Verbrauch)
                    };

                    // The signature is computed once every other field is filled in. Any field
                    // assigned after this line would not be part of what was signed.
                    materialverbrauch.SigningKey = Convert.ToBase64String(await SigningKeyHelper.GetSignatureAsync(materialverbrauch));

                    // The booking is saved locally before any push is tried, so it stays in the
                    // local store when there is no connection or the push throws.
                    await this.context.MaterialverbrauchMessage.AddAsync(materialverbrauch);
                    await this.context.SaveChangesAsync();

                    // Offline, the user gets an alert but no push is tried. The navigation back
                    // still happens either way.
                    if (!this.ConnectionChecker.IsConnected)
                    {
                        await alertService.ShowAlertAsync(LanguageService.Sprache.SpuleninfoVerbrauch_KeinInternetverbindungTitel,
                            LanguageService.Sprache.SpuleninfoVerbrauch_KeinInternetverbindungText,
                            LanguageService.Sprache.OK);
                    }
                    else
                    {
                        try
                        {
                            // A failed push is ignored. The booking then stays only in the local
                            // store.
                            await this.context.MaterialverbrauchMessage.PushAsync();
                        }
                        catch
                        {
                        }
                    }
                    this.ShowLoadingView = false;

                    var navigationParameter = new ShellNavigationQueryParameters
                    {
                        { "gebucht", true }
                    };
                    // Goes back one level and passes "gebucht" = true, so the calling page can
                    // tell a booking was made.
                    await this.NavigationService.GoToAsync("..", navigationParameter);
                }
            }
            finally
            {
                // The loading view is hidden and the semaphore released whether validation passed, failed
                // or an error was thrown, so a rejected entry can be corrected and submitted again.
                this.ShowLoadingView = false;
                this._exclusiveAction.Release();
            }

        }


        private bool Validate()
        {
            // Collects the messages as "- "-prefixed text in one string. In the shown branches at
            // most one consumption message is ever added.
            var error = "";
            if (string.IsNullOrWhiteSpace(this.Verbrauch))
            {
                error += "- " + LanguageService.Sprache.SpuleninfoVerbrauch_Validation_VerbrauchErforderlich;
                this.VerbrauchValidationError = true;
            }
            else
            {
                // The checks run in order: empty, not a number, not above zero, above the
                // remaining length. For example, with Restlaenge 50 an entry of "60" gives 50 − 60
                // = −10, which is below zero and fails. When Restlaenge is null, the lifted
                // subtraction gives null, the comparison is false, and no length limit applies.
                if (!decimal.TryParse(this.Verbrauch,  out decimal verbrauch))
                {
                    error += "- " + LanguageService.Sprache.SpuleninfoVerbrauch_Validation_VerbrauchGueltigeZahl;
                    this.VerbrauchValidationError = true;
                }
                else if (verbrauch <= decimal.Zero)
                {
                    error += "- " + LanguageService.Sprache.SpuleninfoVerbrauch_Validation_VerbrauchGrosser0;
                    this.VerbrauchValidationError = true;
                }
                else if ((this.Restlaenge - verbrauch) < decimal.Zero)
                {
                    error += "- " + LanguageService.Sprache.SpuleninfoVerbrauch_Validation_VerbrauchgroesserRestlaenge;
                    this.VerbrauchValidationError = true;
                }
            }

            // Any collected text marks the input invalid. The title, message and HasError
            // notification are set together for the view.
            if (error.Length > 0)
            {
                this.ErrorMessageTitle = LanguageService.Sprache.Validation_Fehler;
                this.ErrorMessage = error;
                OnPropertyChanged("HasError");
                return false;
            }

            return true;
        }


        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // "item" is optional and applied independently of the other keys. A value of any other
            // type is ignored.
            if (query.TryGetValue("item", out object value))
            {
                if (value is SpuleninfoPageViewModel.SpuleninfoVerbrauchData spuleninfoVerbrauchData)
                {
                    this.SpuleninfoVerbrauchData = spuleninfoVerbrauchData;
                }
            }

            // The spool fields are applied only when all eight keys are present. If any key is
            // missing, none of the fields change.
            if (query.ContainsKey("material") &&
               query.ContainsKey("materialIndbez") &&
               query.ContainsKey("lieferlaenge") &&
               query.ContainsKey("restlaenge") &&
               query.ContainsKey("projekt_ID") &&
               query.ContainsKey("projektbezeichnung") &&
               query.ContainsKey("bewegungsnummer") &&
               query.ContainsKey("spulennummer"))
            {
                this.Material = query["material"] as string;
                this.MaterialIndBez = query["materialIndbez"] as string;
                // Because of "as", a value of any other type becomes null instead of throwing.
                this.Lieferlaenge = query["lieferlaenge"] as decimal?;
                this.Restlaenge = query["restlaenge"] as decimal?;
                this.Projekt_ID = query["projekt_ID"] as Guid?;
                this.Projektbezeichnung = query["projektbezeichnung"] as string;
                this.Bewegungsnummer = query["bewegungsnummer"] as string;
                this.Spulennummer = query["spulennummer"] as string;
                // The presence of the key alone decides the flag.
                this.Projekttab = query.ContainsKey("projekttab");
            }
        }
    }

}
