using CommunityToolkit.Mvvm.ComponentModel;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.Utilities;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;

/// <summary>
/// Members every page's view model shares: navigation, connection, app state, title, error texts and the loading flag.
/// </summary>
public partial class ViewModelBase : ObservableObject
{
    /// <summary>
    /// Taken with Wait(0) or WaitAsync(0), so a second tap is dropped while a command runs.
    /// </summary>
    protected SemaphoreSlim _exclusiveAction = new(1, 1);

    [ObservableProperty]
    LocalizedString title = new(() => string.Empty);

    [ObservableProperty]
    string errorMessage = string.Empty;

    [ObservableProperty]
    string errorMessageTitle = string.Empty;

    [ObservableProperty]
    bool showLoadingView;

    public NavigationService NavigationService { get; }
    public IConnectionChecker ConnectionChecker { get; }
    public GlobalData GlobalData { get; }

    public ViewModelBase(NavigationService navigationService, IConnectionChecker connectionChecker, GlobalData globalData)
    {
        NavigationService = navigationService;
        ConnectionChecker = connectionChecker;
        GlobalData = globalData;
        LocalizationResourceManager.CultureChanged += OnCultureChanged;
    }

    /// <summary>
    /// A new language makes the bindings read every text again, also the LocalizedStrings the getters create anew.
    /// </summary>
    private void OnCultureChanged(object sender, EventArgs e) => OnPropertyChanged(string.Empty);
}
