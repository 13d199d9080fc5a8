/*
 * Both icon properties write the button's single ImageSource, so whichever of Icon and IconSource
 * was set last is shown, and setting Icon to null clears the image. ForegroundColor drives the
 * text colour; pressing swaps in HighlightForegroundColor when it is set, and releasing goes back
 * to ForegroundColor.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Views.Controls;

/// <summary>
/// Button with an icon: a glyph of the icon font (Icon) or an image (IconSource).
/// </summary>
public class IconButton : Button
{
    /// <summary>
    /// The glyph takes ForegroundColor as it stands when Icon changes; a later ForegroundColor
    /// change recolours only the text, so ForegroundColor must be set before Icon for the glyph to
    /// match.
    /// </summary>
    public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(IconButton), null,
        propertyChanged: (b, o, n) => ((IconButton)b).ImageSource = n == null ? null : new FontImageSource { Glyph = (string)n, FontFamily = "IconsSolid", Color = ((IconButton)b).ForegroundColor });

    public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(IconButton), null,
        propertyChanged: (b, o, n) => ((IconButton)b).ImageSource = (ImageSource)n);

    public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(IconButton), null,
        propertyChanged: (b, o, n) => ((IconButton)b).TextColor = (Color)n);

    public static readonly BindableProperty HighlightForegroundColorProperty = BindableProperty.Create(nameof(HighlightForegroundColor), typeof(Color), typeof(IconButton), null);

    public string Icon
    {
        get => (string)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public ImageSource IconSource
    {
        get => (ImageSource)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }

    public Color ForegroundColor
    {
        get => (Color)GetValue(ForegroundColorProperty);
        set => SetValue(ForegroundColorProperty, value);
    }

    /// <summary>
    /// Colour while pressed.
    /// </summary>
    public Color HighlightForegroundColor
    {
        get => (Color)GetValue(HighlightForegroundColorProperty);
        set => SetValue(HighlightForegroundColorProperty, value);
    }

    public IconButton()
    {
        // Without a highlight colour the text keeps its colour while pressed.
        Pressed += (s, e) => { if (HighlightForegroundColor != null) TextColor = HighlightForegroundColor; };
        Released += (s, e) => TextColor = ForegroundColor;
    }
}
