using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class FreimeldungOptionaleAngabenPage : ContentPage
{
    public FreimeldungOptionaleAngabenPage(FreimeldungOptionaleAngabenPageViewModel model)
    {
        InitializeComponent();

        BindingContext = model;
    }

    /// <summary>
    /// Empties the latest pickup date; the binding passes null on to the view model.
    /// </summary>
    private void LoeschenClicked(object sender, EventArgs e)
    {
        datePicker.Date = null;
    }
}
