/*
 * Sets up the page for entering Spule items for a Freimeldung. The constructor attaches the
 * injected view model as binding context, replaces card shadows with a border on older Android,
 * and builds the list rows in code. Each row shows an item's Bezeichnung and a delete button wired
 * to the view model's command. The hardware back button runs the view model's GoBackCommand.
 */
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using System;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreimeldungErfassenPage : ContentPage
{
    public FreimeldungErfassenPage(FreimeldungErfassenPageViewModel model)
	{
		InitializeComponent();

        BindingContext = model;

        // On Android below 9.0, both cards lose their shadow and get a 1-unit gray stroke instead.
        if (DeviceInfo.Platform == DevicePlatform.Android
            && DeviceInfo.Version < Version.Parse("9.0"))
        {
            SpulenCard.Shadow = null;
            SpulenCard.StrokeThickness = 1;
            SpulenCard.Stroke = Colors.Gray;

            SpuleHinzufügenCard.Shadow = null;
            SpuleHinzufügenCard.StrokeThickness = 1;
            SpuleHinzufügenCard.Stroke = Colors.Gray;
        }

        // The template builds one cell per row: a 49-unit content row over a 1-unit gray separator
        // that spans both columns.
        listView.ItemTemplate = new DataTemplate(() =>
        {
            var cell = new ViewCell();

            var grid = new Grid() { RowSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = 49 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            // Columns split the width 5:1, so on a 360-wide list the label gets 300 and the button
            // 60.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var descriptionLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            descriptionLabel.SetBinding(Label.TextProperty, nameof(DataObjects.FreimeldungErfassungSpuleItem.Bezeichnung));
            grid.Children.Add(descriptionLabel);
            Grid.SetRow(descriptionLabel, 0);

            var button = new Controls.IconButton()
            {
                Padding = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IconSource = "ic_garbage_can_b",
                ForegroundColor = Colors.Gray,
                HighlightForegroundColor = Colors.DarkGray
            };
            // The binding source is the page, because each row's own binding context is its list
            // item. The "." path then passes that item to the command as its parameter.
            button.SetBinding(Controls.IconButton.CommandProperty, new Binding(source: this, path: "BindingContext.DeleteSpuleCommand"));
            button.SetBinding(Controls.IconButton.CommandParameterProperty, new Binding("."));
            grid.Children.Add(button);
            Grid.SetRow(button, 0);
            Grid.SetColumn(button, 1);

            var rowBorder = new BoxView() { Color = Colors.Gray, HeightRequest = 1 };
            grid.Children.Add(rowBorder);
            Grid.SetRow(rowBorder, 1);
            Grid.SetColumnSpan(rowBorder, 2);

            cell.View = grid;
            return cell;
        });
    }

    /// <summary>
    /// The cast requires BindingContext to still be the view model set in the constructor.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        ((FreimeldungErfassenPageViewModel)this.BindingContext).GoBackCommand.Execute("");

        // Returning true consumes the back press, so leaving the page is left to GoBackCommand.
        return true; //Do not Close
    }

}
