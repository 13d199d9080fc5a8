/*
 * Builds the app shell, binds it to the injected view model, and passes its flyout item to that
 * model's navigation service.
 */
namespace de.brasavik.qualanor.aldaria.mobile;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;


public partial class AppShell : Shell
{
	public AppShell(AppShellViewModel viewmodel)
	{
		this.InitializeComponent();
		BindingContext = viewmodel;
		viewmodel.NavigationService.SetFlyoutItem(FlyoutItem);
	}
}
