using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

/// <summary>
/// Displays an update prompt when a new store version is available.
/// </summary>
public partial class UpdatePage : ContentPage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UpdatePage"/> class.
    /// </summary>
    /// <param name="vm">The view model.</param>
    public UpdatePage(UpdatePageViewModel vm)
    {
        InitializeComponent();

        // Setting this after InitializeComponent lets every XAML binding, including the Appearing
        // behavior's page reference, resolve against the view model.
        BindingContext = vm;
    }
}
