/*
 * Binding converter that picks one of two colors from a bound bool. The parameter carries both
 * colors, and each is resolved as a known name, then as an application resource key, then as a
 * color string.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Globalization;

namespace de.brasavik.qualanor.aldaria.mobile.Views;
public class BooleanColorSwitchConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything other than a bool value with a string parameter yields Transparent.
        if (value is not bool b || parameter is not string p)
        {
            return Colors.Transparent;
        }

        // The expected format is "TrueColor|FalseColor". With no separator, or more than one, the
        // result is Transparent.
        var values = p.Split('|');
        if (values.Length != 2)
        {
            return Colors.Transparent;
        }

        var trueValue = GetKnownColor(values[0]);
        var falseValue = GetKnownColor(values[1]);

        // The FromArgb fallback runs only when GetKnownColor returns null. For example, with
        // "White|#FF0000", true gives White, and false gives the parsed red unless a resource has
        // the key #FF0000.
        return b ? trueValue ?? Color.FromArgb(values[0]) : falseValue ?? Color.FromArgb(values[1]);

    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }

    /// <summary>
    /// A blank name maps to Transparent, and nine fixed names match in any letter case. Any other
    /// name is looked up in the application resources. The result is null when the key is missing
    /// or the resource is not a Color.
    /// </summary>
    private static Color GetKnownColor(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return Colors.Transparent;
        }
        if (string.Equals(name, "Transparent", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.Transparent;
        }
        if (string.Equals(name, "White", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.White;
        }
        if (string.Equals(name, "Black", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.Black;
        }
        if (string.Equals(name, "Red", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.Red;
        }
        if (string.Equals(name, "Gray", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.Gray;
        }
        if (string.Equals(name, "DarkGray", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.DarkGray;
        }
        if (string.Equals(name, "LightGray", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.LightGray;
        }
        if (string.Equals(name, "WhiteSmoke", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.WhiteSmoke;
        }
        if (string.Equals(name, "IndianRed", StringComparison.InvariantCultureIgnoreCase))
        {
            return Colors.IndianRed;
        }

        return Application.Current.Resources.TryGetValue(name, out var value) ? value as Color : null;
    }
}
