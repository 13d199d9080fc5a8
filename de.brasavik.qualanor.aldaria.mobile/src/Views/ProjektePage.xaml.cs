/*
 * Shows a page bound to the given view model and sends the hardware back button to that model's
 * GoBackCommand.
 */
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ProjektePage : ContentPage
{
	public ProjektePage(ProjektePageViewModel model)
	{
		InitializeComponent();
		BindingContext = model;
	}
	protected override bool OnBackButtonPressed()
	{
		((ProjektePageViewModel)BindingContext).GoBackCommand.Execute("");
		// Returning true marks the press as handled, so the default back navigation does not also
		// run.
		return true;
	}
}
