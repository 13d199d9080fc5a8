using Microsoft.Maui.Controls;
using Syncfusion.Maui.ListView;
using System.Globalization;

namespace de.brasavik.qualanor.aldaria.mobile.Views;
/// <summary>
/// The parameter is the SfListView itself. The first item gets 10 on top and the last gets 10 at
/// the bottom.
/// </summary>
public class IndexToMarginConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (parameter is SfListView listView && listView?.DataSource?.DisplayItems != null && value != null)
        {
            var index = listView.DataSource.DisplayItems.IndexOf(value);
            // Inner edges get 5 each, so neighbours are 5 + 5 = 10 apart. A single item is first
            // and last and gets 10 on both, and an item not found (-1) gets the middle margin.
            if (index == 0)
            {
                return new Thickness(10, 10, 10, listView.DataSource.DisplayItems.Count == 1 ? 10 : 5);
            }
            if (index == listView.DataSource.DisplayItems.Count - 1)
            {
                return new Thickness(10, 5, 10, 10);
            }
            return new Thickness(10, 5, 10, 5);
        }

        return "10,5,10,5";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return null;
    }
}
