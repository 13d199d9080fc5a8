/*
 * Code-behind that binds the view model passed to its constructor and, on Android below 9.0,
 * replaces the card's shadow with a 1-unit gray stroke.
 */
using System;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class RenviZoPage : ContentPage
{
	public RenviZoPage(RenviZoPageViewModel model)
	{
		InitializeComponent();

		this.BindingContext = model;

        if (DeviceInfo.Platform == DevicePlatform.Android && (DeviceInfo.Version < Version.Parse("9.0")))
        {
			this.RenviZoCard.Shadow = null;
			this.RenviZoCard.StrokeThickness = 1;
			this.RenviZoCard.Stroke = Colors.Gray;
        }
	}
}
