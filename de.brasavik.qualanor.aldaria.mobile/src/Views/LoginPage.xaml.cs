/*
 * Code-behind for the login page. It binds the view model passed to its constructor and, on
 * Android below 9.0, gives the card a gray outline in place of its shadow. While the page is shown
 * it sets the app-wide Android soft-keyboard mode to Pan, and it restores Resize when the page
 * hides.
 */
using Microsoft.Maui.Platform;

using System;
using CommunityToolkit.Maui.Views;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using de.brasavik.qualanor.aldaria.mobile.ViewModels.Base;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class LoginPage : ContentPage
{
	public LoginPage(LoginPageViewModel model)
	{
		InitializeComponent();

		this.BindingContext = model;

        // Version 8.1 is below 9.0 and gets the outline, while 9.0 itself keeps the shadow.
        if (DeviceInfo.Platform == DevicePlatform.Android && (DeviceInfo.Version < Version.Parse("9.0")))
        {
			this.LoginCard.Shadow = null;
			this.LoginCard.StrokeThickness = 1;
			this.LoginCard.Stroke = Colors.Gray;
        }

		this.LoginButton.Clicked += LoginClicked;
    }

    /// <summary>
    /// Only clears focus from both entries and does nothing else on click.
    /// </summary>
    private void LoginClicked(object sender, EventArgs e)
    {
		this.emailEntry.Unfocus();
		this.passwortEntry.Unfocus();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

		Microsoft.Maui.Controls.Application.Current!
			.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>()
			.UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

		// The keyboard mode applies to the whole app, so Resize is restored here; without it,
		// later pages would keep panning.
		Microsoft.Maui.Controls.Application.Current!
			.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>()
			.UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
    }
}
