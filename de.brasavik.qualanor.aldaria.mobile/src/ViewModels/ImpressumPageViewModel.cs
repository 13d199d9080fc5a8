/*
 * Supplies the localized texts for the Impressum page: the page title and two body texts, each
 * fetched by resource key through LocalizationResourceManager.
 */
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using Microsoft.Maui.Controls;
using qualanor.aldariaMaui.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels;

public class ImpressumPageViewModel : ViewModelBase
{
    /// <summary>
    /// Each read builds a new LocalizedString around a lookup delegate rather than a fixed string,
    /// so the text comes from the resource manager when the wrapper evaluates it.
    /// </summary>
    public LocalizedString FirstText
    {
        get
        {
            return new LocalizedString(() => LocalizationResourceManager.GetString("Impressum_FirstText"));
        }
    }

    public LocalizedString LastText
    {
        get
        {
            return new LocalizedString(() => LocalizationResourceManager.GetString("Impressum_LastText"));
        }
    }

    public ImpressumPageViewModel(NavigationService navigationService,
                                  IConnectionChecker connectionChecker,
                                  GlobalData globalData
                          ) : base(navigationService, connectionChecker, globalData)
    {
        // The title uses the same delegate pattern as the body texts.
        Title = new LocalizedString(() => LocalizationResourceManager.GetString("Impressum_Titel"));
    }
}
