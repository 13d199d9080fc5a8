/*
 * Binding converter that takes the Syncfusion selection-changed event arguments and returns the
 * newly selected index. Any other value throws ArgumentException.
 */
using Microsoft.Maui.Controls;
using System.Globalization;

namespace de.brasavik.qualanor.aldaria.mobile.Views;

public class SegmentedControlIndexConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Syncfusion.Maui.Buttons.SelectionChangedEventArgs eventArgs)
        {
            return eventArgs.NewIndex;
        }

        throw new ArgumentException("Expected value to be of type SelectionChangedEventArgs.", nameof(value));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
