/*
 * Takes its view model through the constructor as binding context, sends the hardware back button
 * to its GoBackCommand and keeps its InView flag matching whether the page is shown.
 */
using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class StandortPage : ContentPage
{
    public StandortPage(StandortPageViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
    }

    protected override bool OnBackButtonPressed()
    {
        if (BindingContext is StandortPageViewModel model)
            model.GoBackCommand.Execute("");

        // Returning true cancels the default back navigation, so only the command decides what
        // happens.
        return true;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (BindingContext is StandortPageViewModel model)
            model.InView = true;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (BindingContext is StandortPageViewModel model)
            model.InView = false;
    }
}
