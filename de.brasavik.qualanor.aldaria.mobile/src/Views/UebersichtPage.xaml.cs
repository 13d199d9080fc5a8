/*
 * Builds the page's XAML-declared content and makes the constructor's view model the source for
 * its bindings.
 */
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
namespace de.brasavik.qualanor.aldaria.mobile.Views;
public partial class UebersichtPage : ContentPage
{
	public UebersichtPage(UebersichtPageViewModel model)
	{
		InitializeComponent();

		this.BindingContext = model;
	}
}
