/*
 * Creates the page from its XAML and binds it to the view model handed to the constructor.
 */
using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class FreimeldungAbschliessenPage : ContentPage
{
    public FreimeldungAbschliessenPage(FreimeldungAbschliessenPageViewModel model)
    {
        InitializeComponent();

        BindingContext = model;
    }
}
