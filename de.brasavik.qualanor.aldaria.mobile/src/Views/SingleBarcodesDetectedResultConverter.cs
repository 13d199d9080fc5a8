/*
 * Two binding converters that unwrap ZXing barcode detection arguments. One returns the first
 * result and the other returns all results. Both throw ArgumentException for any other input.
 */
using de.brasavik.qualanor.aldaria.mobile.Models;
using Microsoft.Maui.Controls;
using System.Globalization;
using ZXing.Net.Maui;

namespace de.brasavik.qualanor.aldaria.mobile.Views;
public class SingleBarcodesDetectedResultConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is BarcodeDetectionEventArgs eventArgs)
        {
            // FirstOrDefault yields null when nothing was detected, so bindings must allow a null
            // result.
            return eventArgs.Results.FirstOrDefault();
        }
        else
        {
            throw new ArgumentException("Expected value to be of type BarcodeDetectionEventArgs.", nameof(value));
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}


public class MultiBarcodesDetectedResultConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is BarcodeDetectionEventArgs eventArgs)
        {
            // Returns the Results collection itself, not a copy.
            return eventArgs.Results;
        }
        else
        {
            throw new ArgumentException("Expected value to be of type BarcodeDetectionEventArgs.", nameof(value));
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
