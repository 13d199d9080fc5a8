/*
 * Code-behind for a page bound to the injected view model: it outlines its cards instead of
 * shadowing them on older Android, scrolls to the top whenever the error card becomes visible, and
 * closes its three pickers on request. Messenger registration happens in OnAppearing and is
 * removed in OnDisappearing, so unfocus messages are handled only while the page is shown.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using Microsoft.Maui.Devices;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class FreimeldungAbholanschriftPage : ContentPage
{
    public FreimeldungAbholanschriftPage(FreimeldungAbholanschriftPageViewModel model)
	{
		InitializeComponent();

        BindingContext = model;

        // On Android below 9.0 each of the three cards loses its shadow and gets a 1-unit gray
        // stroke instead.
        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version < Version.Parse("9.0"))
        {
            SchnellwahlCard.Shadow = null;
            SchnellwahlCard.StrokeThickness = 1;
            SchnellwahlCard.Stroke = Colors.Gray;

            AdresseCard.Shadow = null;
            AdresseCard.StrokeThickness = 1;
            AdresseCard.Stroke = Colors.Gray;

            errorCard.Shadow = null;
            errorCard.StrokeThickness = 1;
            errorCard.Stroke = Colors.Gray;
        }

        // The handler reacts only when IsVisible changes and the card is now visible.
        errorCard.PropertyChanged += ErrorCardPropertyChanged;
    }

    private void ErrorCardPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(errorCard.IsVisible))
        {
            var card = sender as Border;
            if (card.IsVisible)
            {
                // Animated scroll to the top-left, not awaited.
                scrollView.ScrollToAsync(0, 0, true);
            }
        }
    }

    protected override void OnDisappearing()
    {
        // WeakReferenceMessenger throws if the same recipient registers twice for a message type,
        // so this must pair with the Register in OnAppearing.
        WeakReferenceMessenger.Default.Unregister<SpulennummerEntyFocusMessage>(this);

        landPicker.Unfocus();
        ortPicker.Unfocus();
        abholadressenPicker.Unfocus();

        base.OnDisappearing();
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();

        //Focus Events von anderen Seiten abfangen
        WeakReferenceMessenger.Default.Register<SpulennummerEntyFocusMessage>(this, (r, m) =>
        {
            switch (m.Value)
            {
                // Focus messages are ignored; only Unfocus closes the pickers.
                case DataObjects.Messages.FocusChange.Focus:
                    break;
                case DataObjects.Messages.FocusChange.Unfocus:
                    landPicker.Unfocus();
                    ortPicker.Unfocus();
                    abholadressenPicker.Unfocus();
                    break;
            }
        });
    }
}
