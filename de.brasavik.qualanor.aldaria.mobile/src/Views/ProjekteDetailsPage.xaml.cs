/*
 * Sets up a page bound to the injected view model and configures its list control in code: each
 * item uses a template built by CreateProjektSpuleCell, and the load-more footer shows a busy
 * indicator while IsLazyLoading is true.
 */
using CommunityToolkit.Maui.Views;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.ListView;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class ProjekteDetailsPage : ContentPage
{
    public ProjekteDetailsPage(ProjekteDetailsPageViewModel viewModel)
    {
        // InitializeComponent must run first, because it creates ProjektSpulenListe, which the
        // following lines use.
        InitializeComponent();
        BindingContext = viewModel;
        ProjektSpulenListe.ItemTemplate = new DataTemplate(CreateProjektSpuleCell);
        ProjektSpulenListe.LoadMoreTemplate = CreateLoadMoreTemplate();
    }

    private DataTemplate CreateLoadMoreTemplate()
    {
        return new DataTemplate(() =>
        {
            Grid grid = new Grid();
            ListViewLoadMoreIndicator indicator = new ListViewLoadMoreIndicator();
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ProjekteDetailsPageViewModel.IsLazyLoading));
            indicator.SetBinding(VisualElement.IsVisibleProperty, nameof(ProjekteDetailsPageViewModel.IsLazyLoading));
            // The page's own resources are checked before the application's, and if neither has
            // the key, the indicator keeps its default color.
            if (Resources.TryGetValue("primary-dark-color", out object color)
                || (Application.Current?.Resources.TryGetValue("primary-dark-color", out color) ?? false))
            {
                indicator.SetValue(ActivityIndicator.ColorProperty, color);
            }
            indicator.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(indicator);
            return grid;
        });
    }
}
