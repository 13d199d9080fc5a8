/*
 * Shows the spools gathered for a Freimeldung and lets the user remove them, add more, or
 * continue. The shared list is GlobalData.FreimeldungSpulen: the Spulen collection is rebuilt from
 * it, and deletions are applied to both and then persisted. Scanning first checks camera
 * permission and counts denials in GlobalData, while manual entry opens a selection page; both
 * pass PageEnum.Freimeldung as "page". Each command takes the base class's _exclusiveAction with
 * Wait(0), so a second tap while a command runs is ignored, and every exit path must release it.
 */
using CommunityToolkit.Mvvm.Input;
using qualanor.aldariaMaui.Services;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using CommunityToolkit.Mvvm.Messaging;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels
{
    public partial class FreimeldungErfassenPageViewModel : ViewModelBase
    {
        readonly IAlertService alertService;
        #region Properties
        /// <summary>
        /// Sums Menge rather than counting items, so items with Menge 3 and 1 give 4. It raises no
        /// change notice by itself, so every change to Spulen below is followed by
        /// OnPropertyChanged for it.
        /// </summary>
        public int AnzahlSpulen => Spulen is null ? 0 : Spulen.Sum(x => x.Menge);
        public ObservableRangeCollection<FreimeldungErfassungSpuleItem> Spulen { get; }

        #region Localization
        public LocalizedString FreizumeldendeSpulenText => LocalizedString.Set(LanguageService.Sprache.FreimeldungErfassen_FreizumeldendeSpulen, "Sprache.FreimeldungErfassen_FreizumeldendeSpulen");
        public LocalizedString SpulenHinzufuegenText => LocalizedString.Set(LanguageService.Sprache.FreimeldungErfassen_SpulenHinzufuegen, "Sprache.FreimeldungErfassen_SpulenHinzufuegen");
        public LocalizedString SpulenScannenText => LocalizedString.Set(LanguageService.Sprache.FreimeldungErfassen_SpulenScannen, "Sprache.FreimeldungErfassen_SpulenScannen");
        public LocalizedString ManuelleEingabeText => LocalizedString.Set(LanguageService.Sprache.FreimeldungErfassen_ManuelleEingabe, "Sprache.FreimeldungErfassen_ManuelleEingabe");
        public LocalizedString WeiterText => new LocalizedString(() => LanguageService.LocalizationResourceManager.GetStringName(LanguageService.Sprache.Weiter, "Sprache.Weiter"));
        #endregion
        #endregion

        public FreimeldungErfassenPageViewModel(IAlertService alertService, NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData) : base(navigationService, connectionChecker, globalData)
        {
            this.Title = new LocalizedString(() => LanguageService.LocalizationResourceManager.GetStringName(LanguageService.Sprache.FreimeldungErfassen_Titel, "Sprache.FreimeldungErfassen_Titel"));

            this.Spulen = [];

            this.alertService = alertService;
        }
        #region Methods
        /// <summary>
        /// The "///" prefix makes this an absolute Shell route, which resets the navigation stack
        /// to the overview page instead of pushing onto it.
        /// </summary>
        [RelayCommand]
        private async Task GoBack()
            => await NavigationService.GoToAsync("///UebersichtPage");

        /// <summary>
        /// MainThread.BeginInvokeOnMainThread only queues the work when called from another thread,
        /// so in that case this method returns before the list is rebuilt.
        /// </summary>
        protected async Task InitializeAsync()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The label is Spulennummer when present, otherwise Menge, "x " and QUALANORType;
                // for example Menge 5 and type A give "5x A". A null stored list yields an empty
                // collection.
                Spulen.ReplaceRange(GlobalData.FreimeldungSpulen == null ? [] : GlobalData.FreimeldungSpulen.Select(x => new FreimeldungErfassungSpuleItem() { Bezeichnung = (x.Spulennummer ?? x.Menge.ToString() + "x " + x.QUALANORType), Menge = x.Menge }));
                OnPropertyChanged(nameof(AnzahlSpulen));
                OnPropertyChanged(nameof(Spulen));
            });

            await Task.CompletedTask;
        }

        [RelayCommand]
        public void Appearing()
        {
            try
            {
                // This is the same rebuild done synchronously; any exception is discarded, and the
                // notices below are then not raised.
                Spulen.ReplaceRange(GlobalData.FreimeldungSpulen == null ? [] : GlobalData.FreimeldungSpulen.Select(x => new FreimeldungErfassungSpuleItem() { Bezeichnung = (x.Spulennummer ?? x.Menge.ToString() + "x " + x.QUALANORType), Menge = x.Menge }));
                OnPropertyChanged(nameof(AnzahlSpulen));
                OnPropertyChanged(nameof(Spulen));
            }
            catch (Exception) { }
        }

        [RelayCommand]
        private void DeleteSpule(object obj)
        {
            // Wait(0) does not block; it returns false at once when another command holds the
            // semaphore, and the tap is dropped.
            if (!_exclusiveAction.Wait(0))
                return;

            if (obj == null)
            {
                _exclusiveAction.Release();
                return;
            }

            if (obj is not FreimeldungErfassungSpuleItem spule)
            {
                _exclusiveAction.Release();
                return;
            }

            // The view entry is removed first, so it disappears even when no stored entry matches
            // below.
            Spulen.Remove(spule);
            OnPropertyChanged(nameof(AnzahlSpulen));

            // Finds the stored entry by display text. If two entries share a text, only the first
            // match is removed here.
            var gespeicherteSpule = GlobalData.FreimeldungSpulen?.Where(x => (x.Spulennummer ?? x.Menge.ToString() + "x " + x.QUALANORType) == spule.Bezeichnung).FirstOrDefault();
            if(gespeicherteSpule == null)
            {
                _exclusiveAction.Release();
                return;
            }
            GlobalData.FreimeldungSpulen?.Remove(gespeicherteSpule);
            // An emptied list is stored as null, so later reads treat "all deleted" the same as
            // "none captured".
            if (GlobalData.FreimeldungSpulen?.Count == 0)
                GlobalData.FreimeldungSpulen = null;

            GlobalData.SaveProperties();

            _exclusiveAction.Release();
        }

        [RelayCommand]
        private async Task Scannen(object obj)
        {
            if (!_exclusiveAction.Wait(0))
                return;

            // After two denials, or one on iOS, the user is offered the system settings first. The
            // permission check below runs whatever the user picks.
            if (GlobalData.CameraDenyCount >= 2 || (GlobalData.CameraDenyCount >= 1 && DeviceInfo.Platform == DevicePlatform.iOS))
            {
                if (await alertService.ShowConfirmationAsync(LanguageService.Sprache.Dialog_KameraBerechtigung_Titel, LanguageService.Sprache.Dialog_KameraBerechtigung_Erteilen, LanguageService.Sprache.Dialog_ZuDenEinstellungen, LanguageService.Sprache.Abbrechen))
                    AppInfo.ShowSettingsUI();
            }

            // A grant resets the denial counter; a refusal increments it. Both are persisted, so
            // the threshold above carries across restarts.
            if (await this.CheckAndRequestCameraPermission() == PermissionStatus.Granted)
            {
                GlobalData.CameraDenyCount = 0;
                GlobalData.SaveProperties();

                var navigationParameter = new Dictionary<string, object>
                {
                    { "page", PageEnum.Freimeldung }
                };
                await NavigationService.GoToModulaPageAsync("SpuleMultiScannenPage", animate: true, parameters: navigationParameter);
            }
            else
            {
                GlobalData.CameraDenyCount++;
                GlobalData.SaveProperties();
            }

            _exclusiveAction.Release();
        }
        /// <summary>
        /// Returns Granted without prompting when it is already held. Otherwise the system request
        /// decides the result, except for iOS denials, which are returned unchanged.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestCameraPermission()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();

            if (status == PermissionStatus.Granted)
                return status;

            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS once a permission has been denied it may not be requested again from the application
                return status;
            }

            Permissions.ShouldShowRationale<Permissions.Camera>();

            status = await Permissions.RequestAsync<Permissions.Camera>();

            return status;
        }

        [RelayCommand]
        private async Task ManuelleEingabeAsync(object obj)
        {
            if (!_exclusiveAction.Wait(0))
                return;

            var navigationParameter = new Dictionary<string, object>
            {
                { "page", PageEnum.Freimeldung }
            };
            // The semaphore is released only after navigation completes, so taps during the page
            // transition are ignored.
            await NavigationService.GoToAsync("SpuleMultiAuswahlPage", animate: true, parameters: navigationParameter);
            _exclusiveAction.Release();
        }

        [RelayCommand]
        private async Task Weiter(object obj)
        {
            if (!_exclusiveAction.Wait(0))
                return;

            // Any numbered spool is enough to continue. Otherwise unnumbered spools must total
            // at least 25: 10 + 15 passes, 24 fails; a null or empty list gets the same alert.
            if (GlobalData.FreimeldungSpulen != null && (GlobalData.FreimeldungSpulen.Any(x => x.Spulennummer != null) || GlobalData.FreimeldungSpulen.Where(x => x.Spulennummer == null).Sum(x => x.Menge) >= 25))
            {
                await NavigationService.GoToAsync("FreimeldungAuftraggeberAnsprechpartnerPage");
            }
            else
                alertService.ShowAlert(LanguageService.Sprache.Validation_Fehler, LanguageService.Sprache.FreimeldungErfassen_Validation_Kunststoffspulen, LanguageService.Sprache.OK);

            _exclusiveAction.Release();
        }
        #endregion
    }
}
