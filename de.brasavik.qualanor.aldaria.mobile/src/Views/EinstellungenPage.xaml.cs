/*
 * Page that receives its view model by constructor injection and binds its XAML to it.
 */
using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class EinstellungenPage : ContentPage
{
	public EinstellungenPage(EinstellungenPageViewModel model)
	{
		InitializeComponent();
		// Set after InitializeComponent, so the XAML bindings already exist and resolve against
		// this model.
		BindingContext = model;
	}
}
