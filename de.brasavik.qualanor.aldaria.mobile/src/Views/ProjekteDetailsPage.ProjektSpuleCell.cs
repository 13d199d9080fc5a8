/*
 * Builds the row template for a list of spools, a padded grid whose labels bind to properties
 * named after ProjektSpule members on each row's BindingContext. The two length captions bind
 * through projektDetailsPage to its BindingContext. The delete button binds through
 * ProjektSpulenListe to its BindingContext. Rows for material, individual designation and both
 * lengths hide themselves through the item's Show flags, and a one-unit gray line closes each
 * cell.
 */
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public partial class ProjekteDetailsPage : ContentPage
{
    /// <summary>
    /// Each call creates a fresh grid and controls, so no view instances are shared between the
    /// cells it returns.
    /// </summary>
    private ViewCell CreateProjektSpuleCell()
    {
        // Fixed-text span at the Large named size, used for the single spaces between the bound
        // spans so every part of a line has the same font size.
        Span LargeSpan(string text)
        {
            Span span = new Span { Text = text };
            span.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Span));
            return span;
        }

        // A binding given here without a source resolves against the span's inherited
        // BindingContext, which is the row item.
        Span LargeBoundSpan(BindingBase binding)
        {
            Span span = new Span();
            span.SetBinding(Span.TextProperty, binding);
            span.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Span));
            return span;
        }

        // The bottom padding is zero, so the separator row sits directly on the lower edge of the
        // cell.
        Grid grid = new Grid
        {
            Padding = new Thickness(10.0, 10.0, 10.0, 0.0)
        };
        // Rows 0 to 3 size to their content, so a row whose only label is hidden takes no height
        // and the rows below move up.
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        // Row 4 is a fixed one-unit strip holding only the separator.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0) });
        // Two star columns share the width left after the fixed 40-unit button column. With a
        // 360-unit cell: 360 − 20 padding − 40 = 300, so each length label gets 150.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40.0) });

        Label spulennummerLabel = new Label();
        Grid.SetRow(spulennummerLabel, 0);
        Grid.SetColumn(spulennummerLabel, 0);
        // Spanning columns 0 and 1 keeps the text out of the button column.
        Grid.SetColumnSpan(spulennummerLabel, 2);
        spulennummerLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        spulennummerLabel.SetBinding(Label.TextProperty, new Binding(nameof(ProjektSpule.Spulennummer)));
        grid.Children.Add(spulennummerLabel);

        Label materialLabel = new Label();
        Grid.SetRow(materialLabel, 1);
        Grid.SetColumn(materialLabel, 0);
        Grid.SetColumnSpan(materialLabel, 2);
        materialLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        materialLabel.SetBinding(Label.TextProperty, new Binding(nameof(ProjektSpule.Material)));
        materialLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ProjektSpule.ShowMaterial), BindingMode.OneWay));
        grid.Children.Add(materialLabel);

        Label materialIndBezLabel = new Label();
        Grid.SetRow(materialIndBezLabel, 2);
        Grid.SetColumn(materialIndBezLabel, 0);
        Grid.SetColumnSpan(materialIndBezLabel, 2);
        materialIndBezLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        materialIndBezLabel.SetBinding(Label.TextProperty, new Binding(nameof(ProjektSpule.MaterialIndBez)));
        materialIndBezLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ProjektSpule.ShowMaterialIndBez), BindingMode.OneWay));
        grid.Children.Add(materialIndBezLabel);

        Label lieferlaengeLabel = new Label();
        Grid.SetRow(lieferlaengeLabel, 3);
        Grid.SetColumn(lieferlaengeLabel, 0);
        lieferlaengeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ProjektSpule.ShowLieferlaenge), BindingMode.OneWay));
        FormattedString lieferlaengeText = new FormattedString();
        // The caption comes from the page's BindingContext, not the item, so every row shows the
        // same caption text. This gives one line of the form "caption Lieferlaenge LaengeEinheit".
        lieferlaengeText.Spans.Add(LargeBoundSpan(new Binding("BindingContext.LLText.Localized", source: projektDetailsPage)));
        lieferlaengeText.Spans.Add(LargeSpan(" "));
        lieferlaengeText.Spans.Add(LargeBoundSpan(new Binding(nameof(ProjektSpule.Lieferlaenge))));
        lieferlaengeText.Spans.Add(LargeSpan(" "));
        lieferlaengeText.Spans.Add(LargeBoundSpan(new Binding(nameof(ProjektSpule.LaengeEinheit))));
        lieferlaengeLabel.FormattedText = lieferlaengeText;
        grid.Children.Add(lieferlaengeLabel);

        Label restlaengeLabel = new Label();
        // Shares row 3 with the delivery length, so the two lengths sit side by side.
        Grid.SetRow(restlaengeLabel, 3);
        Grid.SetColumn(restlaengeLabel, 1);
        restlaengeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ProjektSpule.ShowRestlaenge), BindingMode.OneWay));
        FormattedString restlaengeText = new FormattedString();
        restlaengeText.Spans.Add(LargeBoundSpan(new Binding("BindingContext.RLText.Localized", source: projektDetailsPage)));
        restlaengeText.Spans.Add(LargeSpan(" "));
        restlaengeText.Spans.Add(LargeBoundSpan(new Binding(nameof(ProjektSpule.Restlaenge))));
        restlaengeText.Spans.Add(LargeSpan(" "));
        restlaengeText.Spans.Add(LargeBoundSpan(new Binding(nameof(ProjektSpule.LaengeEinheit))));
        restlaengeLabel.FormattedText = restlaengeText;
        grid.Children.Add(restlaengeLabel);

        ImageButton deleteButton = new ImageButton
        {
            Source = ImageSource.FromFile("ic_garbage_can_b.png"),
            VerticalOptions = LayoutOptions.End,
            HeightRequest = 50.0,
            WidthRequest = 30.0
        };
        Grid.SetRow(deleteButton, 0);
        // Spanning rows 0 to 3 with VerticalOptions End places the button at the bottom of the
        // text block.
        Grid.SetRowSpan(deleteButton, 4);
        Grid.SetColumn(deleteButton, 2);
        // The command is looked up on the list's BindingContext. The "." parameter passes the row
        // item itself, so the command receives the spool to act on.
        deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.ItemDeleteCommand", source: ProjektSpulenListe));
        deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
        grid.Children.Add(deleteButton);

        BoxView separator = new BoxView
        {
            Color = Colors.Gray,
            HeightRequest = 1.0
        };
        // Spans all three columns so the line runs under the button as well.
        Grid.SetRow(separator, 4);
        Grid.SetColumn(separator, 0);
        Grid.SetColumnSpan(separator, 3);
        grid.Children.Add(separator);

        return new ViewCell { View = grid };
    }
}
