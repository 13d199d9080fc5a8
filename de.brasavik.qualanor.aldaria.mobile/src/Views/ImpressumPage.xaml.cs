/*
 * Builds the page's XAML layout, then binds its controls to the supplied view model.
 */
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
namespace de.brasavik.qualanor.aldaria.mobile.Views;
public partial class ImpressumPage : ContentPage {
    public ImpressumPage(ImpressumPageViewModel model) {
        InitializeComponent();
        // Set after InitializeComponent so the XAML bindings resolve against this model.
        BindingContext = model;
    }
}
