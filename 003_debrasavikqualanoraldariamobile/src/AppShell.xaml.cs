namespace de.brasavik.qualanor.aldaria.mobile;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;


public partial class AppShell : Shell
{
	public AppShell()
	{
		// Sets no BindingContext; the XAML bindings expect an AppShellViewModel.
		this.InitializeComponent();
	}
}
