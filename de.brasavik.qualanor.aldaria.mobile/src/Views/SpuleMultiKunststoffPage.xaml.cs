/*
 * Builds a page bound to the injected view model; on Android below 9.0, its one card trades its
 * shadow for a gray outline.
 */
using Microsoft.Maui.Controls;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class SpuleMultiKunststoffPage : ContentPage
{
    public SpuleMultiKunststoffPage(ViewModels.SpuleMultiKunststoffPageViewModel model)
    {
        InitializeComponent();

        BindingContext = model;

        // This runs after InitializeComponent, because that call is what assigns the named
        // KunststoffCard field.
        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version < Version.Parse("9.0"))
        {
            KunststoffCard.Shadow = null;
            KunststoffCard.StrokeThickness = 1.0;
            KunststoffCard.Stroke = Colors.Gray;
        }
    }
}
