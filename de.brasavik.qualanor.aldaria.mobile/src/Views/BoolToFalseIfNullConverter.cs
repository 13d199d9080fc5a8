/*
 * Binding converter that turns a nullable bool into a plain bool, with null or a non-bool value
 * becoming false.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls;
using System.Globalization;

namespace de.brasavik.qualanor.aldaria.mobile.Views;
public class BoolToFalseIfNullConverter : ICommunityToolkitValueConverter
{
    public object DefaultConvertReturnValue => false;

    public object DefaultConvertBackReturnValue => false;

    public Type FromType => typeof(bool?);

    public Type ToType => typeof(bool);

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A bool? that holds a value arrives boxed as a plain bool, so this test covers it.
        // ConvertBack returns the value unchanged.
        if (value is bool)
        {
            return value;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
