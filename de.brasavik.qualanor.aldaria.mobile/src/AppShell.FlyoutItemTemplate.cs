/*
 * Builds the template the shell uses for each flyout entry: a two-row grid with the item's icon
 * above its title, sized to the shell's flyout width.
 */
namespace de.brasavik.qualanor.aldaria.mobile;

public partial class AppShell : Shell
{
    private DataTemplate CreateFlyoutItemTemplate()
    {
        // Each use of the template calls this factory, so every entry gets its own grid and
        // controls.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star) },
                RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
                Padding = new Thickness(3, 0, 2, 0),
                HeightRequest = 75
            };
            // Binding to the shell keeps each row as wide as the flyout when FlyoutWidth changes.
            grid.SetBinding(VisualElement.WidthRequestProperty, new Binding("FlyoutWidth", source: this));
            // A dynamic resource recolors existing rows if "Dark" is replaced at runtime.
            grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "Dark");

            var icon = new Image
            {
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(0, 12, 0, 0)
            };
            Grid.SetColumn(icon, 0);
            Grid.SetRow(icon, 0);
            // The typed binding expects each row's binding context to be a FlyoutItem.
            icon.SetBinding(Image.SourceProperty, static (FlyoutItem item) => item.Icon);
            grid.Children.Add(icon);

            // The negative top margin pulls the title up toward the icon.
            var title = new Label
            {
                Margin = new Thickness(0, -3, 0, 0),
                TextColor = Colors.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(title, 0);
            Grid.SetRow(title, 1);
            title.SetBinding(Label.TextProperty, static (FlyoutItem item) => item.Title);
            grid.Children.Add(title);

            return grid;
        });
    }
}
