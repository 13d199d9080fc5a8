/*
 * Page code-behind that binds the injected view model and, on Android below 9.0, swaps card
 * shadows for a gray one-unit border. It scrolls to the top when the error card becomes visible.
 * While the page is shown, it listens for focus messages and takes focus off the client picker;
 * OnAppearing registers that listener and OnDisappearing removes it.
 */
using CommunityToolkit.Mvvm.Messaging;
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class FreimeldungAuftraggeberAnsprechpartnerPage : ContentPage
{
    public FreimeldungAuftraggeberAnsprechpartnerPage(FreimeldungAuftraggeberAnsprechpartnerPageViewModel model)
    {
        InitializeComponent();

        BindingContext = model;

        //Manuell auf alten Androiden das Shadow-Property entfernen
        if((DeviceInfo.Platform == DevicePlatform.Android) && (DeviceInfo.Version < Version.Parse("9.0")))
        {
            // The border keeps each card outlined once its shadow is removed.
            errorCard.Shadow = null;
            errorCard.StrokeThickness = 1;
            errorCard.Stroke = Colors.Gray;

            AuftraggeberCard.Shadow = null;
            AuftraggeberCard.StrokeThickness = 1;
            AuftraggeberCard.Stroke = Colors.Gray;

            AnsprechpartnerCard.Shadow = null;
            AnsprechpartnerCard.StrokeThickness = 1;
            AnsprechpartnerCard.Stroke = Colors.Gray;
        }

        //PropertyChanged-Event registrieren
        errorCard.PropertyChanged += ErrorCardPropertyChanged;
    }

    /// <summary>
    /// Nach oben srollen, wenn die Fehler-CardView geöffnet wird
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ErrorCardPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a change that makes the card visible scrolls; hiding it does nothing.
        if ((e.PropertyName == "IsVisible") && (sender as Border).IsVisible)
        {
            // Not awaited, so the scroll finishes after the handler returns.
            scrollView.ScrollToAsync(0, 0, true);
        }
    }

    protected override void OnDisappearing()
    {
        // Removing the registration here lets the next OnAppearing register again, since the
        // messenger throws on a duplicate registration.
        WeakReferenceMessenger.Default.Unregister<SpulennummerEntyFocusMessage>(this);

        auftraggeberPicker.Unfocus();

        base.OnDisappearing();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        WeakReferenceMessenger.Default.Register<SpulennummerEntyFocusMessage>(this, (recipient, message) =>
            {
                //Wenn kein Unfocus, tun wir nichts. der Rest ist auch unnoetig, da das Focussenven erst den Unfocus senden wird
                if (message.Value == FocusChange.Unfocus)
                {
                    // Focus messages are ignored; only an Unfocus message closes the picker.
                    auftraggeberPicker.Unfocus();
                }
            });
    }
}
