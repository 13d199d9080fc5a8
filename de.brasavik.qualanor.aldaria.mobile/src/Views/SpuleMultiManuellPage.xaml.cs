/*
 * Shows a manual-entry screen bound to an injected view model. The page reacts to focus messages
 * only while visible: it registers in OnAppearing and unregisters in OnDisappearing, then focuses
 * or unfocuses the number entry as each message asks. Both buttons only remove focus from the
 * entry.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Page = Microsoft.Maui.Controls.Page;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class SpuleMultiManuellPage : ContentPage
{
    public SpuleMultiManuellPage(SpuleMultiManuellPageViewModel model)
    {
        InitializeComponent();

        BindingContext = model;

        // On Android versions below 9.0, the card's shadow is replaced by a thin gray border.
        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version < Version.Parse("9.0"))
        {
            ManuelleEingabeCard.Shadow = null;
            ManuelleEingabeCard.StrokeThickness = 1;
            ManuelleEingabeCard.Stroke = Colors.Gray;
        }
    }

    protected override void OnDisappearing()
    {
        // Unregistering stops a hidden page from taking focus, and it lets the next OnAppearing
        // register again without a duplicate registration.
        WeakReferenceMessenger.Default.Unregister<SpulennummerEntyFocusMessage>(this);
        spulennummerEntry.Unfocus();
        base.OnDisappearing();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        WeakReferenceMessenger.Default.Register<SpulennummerEntyFocusMessage>(this, async (page, message) =>
        {
            switch (message.Value)
            {
                case FocusChange.Focus:
                    // The focus change runs through the dispatcher, shows the soft keyboard
                    // explicitly and closes the flyout so it does not cover the entry.
                    await Shell.Current.Dispatcher.DispatchAsync(async () =>
                    {
                        spulennummerEntry.Focus();
                        await spulennummerEntry.ShowSoftInputAsync(CancellationToken.None);
                        Shell.Current.FlyoutIsPresented = false;
                    });
                    break;

                case FocusChange.Unfocus:
                    spulennummerEntry.Unfocus();
                    break;
            }
        });
    }

    /// <summary>
    /// Removing focus here lets the soft keyboard close.
    /// </summary>
    private void UebernehmenClicked(object? sender, EventArgs e)
    {
        spulennummerEntry.Unfocus();
    }

    private void AbbrechenClicked(object? sender, EventArgs e)
    {
        spulennummerEntry.Unfocus();
    }
}
