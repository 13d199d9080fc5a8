using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

/// <summary>
/// Shows a drum's master data and its delivery; opens the consumption booking.
/// </summary>
public partial class SpuleninfoPage : ContentPage
{
    public SpuleninfoPage(SpuleninfoPageViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
    }
}
