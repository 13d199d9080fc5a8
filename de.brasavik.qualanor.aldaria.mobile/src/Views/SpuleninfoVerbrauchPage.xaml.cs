using CommunityToolkit.Mvvm.Messaging;
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

/// <summary>
/// Books the material used from a drum; the view model asks for the entry's focus when it has loaded.
/// </summary>
public partial class SpuleninfoVerbrauchPage : ContentPage
{
    public SpuleninfoVerbrauchPage(SpuleninfoVerbrauchPageViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        WeakReferenceMessenger.Default.Register<SpulennummerEntyFocusMessage>(this, (recipient, message) =>
        {
            if (message.Value == FocusChange.Focus)
                verbrauchEntry.Focus();
            else
                verbrauchEntry.Unfocus();
        });
    }

    protected override void OnDisappearing()
    {
        // Registered again at the next appearing; a second registration would throw.
        WeakReferenceMessenger.Default.Unregister<SpulennummerEntyFocusMessage>(this);
        base.OnDisappearing();
    }
}
