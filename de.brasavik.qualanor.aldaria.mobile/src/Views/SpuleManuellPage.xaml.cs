/*
 * Page whose injected view model becomes its binding context. On Android below 9.0 the two cards
 * lose their shadow and get a thin gray outline instead. While the page is shown, the view model's
 * InView flag is true, and SpulennummerEntyFocusMessage messages focus or unfocus the number entry
 * and show or hide its soft keyboard. Leaving the page clears InView, drops the subscription and
 * unfocuses the entry.
 */
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;


namespace de.brasavik.qualanor.aldaria.mobile.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SpuleManuellPage : ContentPage
{
    public SpuleManuellPage(SpuleManuellPageViewModel model)
    {
        InitializeComponent();
        BindingContext = model;

        // Only Android versions below 9.0 take this branch; every other platform keeps the cards
        // as the XAML defines them.
        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version < Version.Parse("9.0"))
        {
            this.ManuelleEingabeCard.Shadow = null;
            this.ManuelleEingabeCard.StrokeThickness = 1;
            this.ManuelleEingabeCard.Stroke = Colors.Gray;

            this.SpuleScannenCard.Shadow = null;
            this.SpuleScannenCard.StrokeThickness = 1;
            this.SpuleScannenCard.Stroke = Colors.Gray;
        }
    }

    /// <summary>
    /// The hardware back button runs the view model's GoBackCommand with an empty string.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        ((SpuleManuellPageViewModel)BindingContext).GoBackCommand.Execute("");
        return true; // Gibt true zurück, um das Standardverhalten zu überschreiben.
    }

    protected override void OnDisappearing()
    {
        ((SpuleManuellPageViewModel)BindingContext).InView = false;
        // This must pair with the Register in OnAppearing, because the messenger throws if the
        // same recipient registers twice for one message type.
        WeakReferenceMessenger.Default.Unregister<SpulennummerEntyFocusMessage>(this);
        spulennummerEntry.Unfocus();
        base.OnDisappearing();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((SpuleManuellPageViewModel)BindingContext).InView = true;
        WeakReferenceMessenger.Default.Register<SpulennummerEntyFocusMessage>(this, async (recipient, message) =>
        {
            switch (message.Value)
            {
                case FocusChange.Focus:
                    // The focus path runs on Shell's dispatcher: it focuses the entry, waits 500
                    // ms, requests the keyboard, then closes the flyout.
                    await Shell.Current.Dispatcher.DispatchAsync(async () =>
                    {
                        spulennummerEntry.Focus();
                        await Task.Delay(500);
                        await spulennummerEntry.ShowSoftInputAsync(CancellationToken.None);
                        Shell.Current.FlyoutIsPresented = false;
                    });
                    break;
                // This path is not dispatched, so it runs on whichever thread sent the message.
                case FocusChange.Unfocus:
                    spulennummerEntry.Unfocus();
                    await spulennummerEntry.HideSoftInputAsync(CancellationToken.None);
                    break;
            }
        });
    }
}
