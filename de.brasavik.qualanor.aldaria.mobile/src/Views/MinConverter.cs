/*
 * Binding converter that returns the larger of a bound number and a numeric parameter. Each may be
 * an int or a double, and a string parameter is parsed as a number first.
 */
using Microsoft.Maui.Controls;
using System.Globalization;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public class MinConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // These checks come before any type check: a null value yields null, and a null parameter
        // returns the value unchanged.
        if (value == null)
            return null;

        if (parameter == null)
            return value;

        // Parsed with the invariant culture, so "2.5" works on a German device. A string that
        // fails to parse stays a string and reaches the exception below.
        if (parameter is string stringParameter && double.TryParse(stringParameter, NumberStyles.Float, CultureInfo.InvariantCulture, out var valueParameter))
        {
            parameter = valueParameter;
        }

        // An int and a double give a double, whichever is larger: value 2 with "3" gives 3.0, and
        // value 5 with "3" gives 5.0. Other numeric types throw.
        if (value is int intValue && parameter is int intParameter)
            return intValue > intParameter ? intValue : intParameter;

        if (value is double doubleValue && parameter is int intParameter2)
            return doubleValue > intParameter2 ? doubleValue : intParameter2;

        if (value is int intValue2 && parameter is double doubleParameter)
            return intValue2 > doubleParameter ? intValue2 : doubleParameter;

        if (value is double doubleValue2 && parameter is double doubleParameter2)
            return doubleValue2 > doubleParameter2 ? doubleValue2 : doubleParameter2;

        // Reached for any other pairing, such as a float or long value, or a parameter string that
        // did not parse.
        throw new NotImplementedException($"Not implemented for ValueType {value.GetType()} and ParameterType {parameter.GetType()}");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
