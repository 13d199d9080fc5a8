/*
 * Collects optional remarks and a latest pickup date for a Freimeldung, then stores them in
 * GlobalData and moves to the completion page. The date is loaded in the constructor, while the
 * remarks are loaded on each Appearing, from saved details or else the pickup address remark.
 * Submitting moves the date to 15:00 and validates both fields. Errors go to ErrorMessage and
 * ErrorMessageTitle, and the user stays on the page.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels
{
    public partial class FreimeldungOptionaleAngabenPageViewModel : ViewModelBase
    {
        #region Properties
        private string _bemerkungen;
        public string Bemerkungen
        {
            get => _bemerkungen;
            set => SetProperty(ref _bemerkungen, value);
        }

        private DateTime? _spaetesterAbholtermin;
        public DateTime? SpaetesterAbholtermin
        {
            get => _spaetesterAbholtermin;
            set => SetProperty(ref _spaetesterAbholtermin, value);
        }
        /// <summary>
        /// This includes the current time of day, while Validate measures from today's midnight.
        /// </summary>
        public DateTime MinSpaetesterAbholtermin => DateTime.Now.AddDays(21);
        /// <summary>
        /// With no date chosen the picker text turns gray; null leaves the control's default color.
        /// </summary>
        public Microsoft.Maui.Graphics.Color? DatePickerTextColor => SpaetesterAbholtermin == null ? Microsoft.Maui.Graphics.Colors.Gray : null;


        #region Localization
        public LocalizedString BemerkungenText => LocalizedString.Set(LanguageService.Sprache.FreimeldungOptionaleAngaben_Bemerkungen, "Sprache.FreimeldungOptionaleAngaben_Bemerkungen");
        public LocalizedString SpaetesterAbholterminText => LocalizedString.Set(LanguageService.Sprache.FreimeldungOptionaleAngaben_SpaetesterAbholtermin, "Sprache.FreimeldungOptionaleAngaben_SpaetesterAbholtermin");
        public LocalizedString SpaetesterAbholterminInfoText => LocalizedString.Set(LanguageService.Sprache.FreimeldungOptionaleAngaben_SpaetesterAbholterminInfo, "Sprache.FreimeldungOptionaleAngaben_SpaetesterAbholterminInfo");
        public LocalizedString PlaceholderSpaetesterAbholtermin => LocalizedString.Set(LanguageService.Sprache.FreimeldungOptionaleAngaben_Placeholder_SpaetesterAbholtermin, "Sprache.FreimeldungOptionaleAngaben_Placeholder_SpaetesterAbholtermin");
        public LocalizedString FreimeldungabschickenText => LocalizedString.Set(LanguageService.Sprache.FreimeldungOptionaleAngaben_Freimeldungabschicken, "Sprache.FreimeldungOptionaleAngaben_Freimeldungabschicken");

        #endregion
        #endregion

        public FreimeldungOptionaleAngabenPageViewModel(NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData) : base(navigationService, connectionChecker, globalData)
        {
            this.Title = new LocalizedString(() => LanguageService.LocalizationResourceManager.GetStringName(LanguageService.Sprache.FreimeldungOptionaleAngaben_Titel, "Sprache.FreimeldungOptionaleAngaben_Titel"));

            // Only the date is restored here; remarks are loaded in InitializeAsync.
            SpaetesterAbholtermin = GlobalData.FreimeldungOptionaleAngaben?.SpaetesterAbholtermin;
        }

        [RelayCommand]
        public async Task FreimeldungAbschließenButton(object o)
        {
            if (!_exclusiveAction.Wait(0))
                return;

            // An unfocus message goes through the default messenger before the fields are read and
            // validated.
            WeakReferenceMessenger.Default.Send(new SpulennummerEntyFocusMessage(FocusChange.Unfocus));

            ErrorMessage = "";
            ErrorMessageTitle = "";

            // Only the day is kept, with the time set to 15:00, so a day picked at 09:30 becomes
            // that day at 15:00.
            if (SpaetesterAbholtermin != null)
                SpaetesterAbholtermin = SpaetesterAbholtermin.Value.Date.AddHours(15);

            // On failure nothing is saved, and the method falls through to release the semaphore.
            if (Validate())
            {
                GlobalData.FreimeldungOptionaleAngaben = new FreimeldungOptionaleAngaben()
                {
                    Bemerkungen = Bemerkungen,
                    SpaetesterAbholtermin = SpaetesterAbholtermin,
                };
                GlobalData.SaveProperties();

                await NavigationService.GoToAsync("FreimeldungAbschliessenPage");
            }

            _exclusiveAction.Release();
        }

        private bool Validate()
        {
            var errormsg = "";

            // Null or empty remarks pass; 121 characters or more fail.
            if(!string.IsNullOrEmpty(Bemerkungen) && Bemerkungen.Length > 120)
            {
                errormsg += $"- {LanguageService.Sprache.FreimeldungOptionaleAngaben_Validation_BemerkungZuLang}";
            }

            if (SpaetesterAbholtermin != null)
            {
                // Because the date was moved to 15:00, a day 21 days ahead gives 21 days and 15
                // hours and passes. A day 20 days ahead gives 20 days and 15 hours, which fails.
                var diff = (SpaetesterAbholtermin.Value - DateTime.Now.Date);
                if (diff < new TimeSpan(21, 0, 0, 0))
                {
                    // Each message starts with "- ", and messages are separated by newlines.
                    if (errormsg.Length > 0)
                        errormsg += "\n";

                    errormsg += $"- {LanguageService.Sprache.FreimeldungOptionaleAngaben_Validation_AbholterminZuFrueh}";
                }
            }

            if (errormsg.Length > 0)
            {
                ErrorMessageTitle = LanguageService.Sprache.Validation_Fehler;
                ErrorMessage = errormsg;
                return false;
            }

            return true;
        }

        [RelayCommand]
        Task Appearing() => InitializeAsync();

        protected Task InitializeAsync()
        {
            // Saved remarks take precedence over the pickup address remark. Since this runs on
            // every Appearing, unsaved typed text is overwritten when the page reappears.
            Bemerkungen = GlobalData.FreimeldungOptionaleAngaben?.Bemerkungen ?? GlobalData.FreimeldungAbholadresse?.Bemerkung;

            return Task.CompletedTask;
        }
    }
}
