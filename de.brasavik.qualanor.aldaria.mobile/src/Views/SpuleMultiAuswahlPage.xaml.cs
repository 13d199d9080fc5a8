/*
 * Builds a page bound to the injected view model; on Android below 9.0, its two cards lose their
 * shadow and get a thin gray outline instead.
 */
using Microsoft.Maui.Controls;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class SpuleMultiAuswahlPage : ContentPage
{
    public SpuleMultiAuswahlPage(ViewModels.SpuleMultiAuswahlPageViewModel model)
    {
        InitializeComponent();

        BindingContext = model;

        // The check compares full versions, so Android 8.1 gets the outline and 9.0 does not.
        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version < Version.Parse("9.0"))
        {
			NumerischCard.Shadow = null;
			NumerischCard.StrokeThickness = 1.0;
			NumerischCard.Stroke = Colors.Gray;
            KunststoffCard.Shadow = null;
            KunststoffCard.StrokeThickness = 1.0;
            KunststoffCard.Stroke = Colors.Gray;
        }
    }
}
