/*
 * Builds its two labels in code and binds them to its own Label and Text properties, so a change
 * to either shows at once; the small caption sits above the larger value.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Views.Controls;

/// <summary>
/// A value with an optional caption above it.
/// </summary>
public class Card : ContentView
{
    public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Card));
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Card));

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Card()
    {
        var label = new Microsoft.Maui.Controls.Label { FontSize = 12 };
        label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Binding(nameof(Label), source: this));
        // Visibility follows the same Label property through the converter: for null or "" the
        // caption takes no room and the value moves to the top.
        label.SetBinding(IsVisibleProperty, new Binding(nameof(Label), source: this, converter: new CommunityToolkit.Maui.Converters.IsStringNotNullOrEmptyConverter()));
        var text = new Microsoft.Maui.Controls.Label { FontSize = 18, Margin = new Thickness(0, 0, 0, 10) };
        text.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Binding(nameof(Text), source: this));
        Content = new VerticalStackLayout { Children = { label, text } };
    }
}
