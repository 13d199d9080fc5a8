/*
 * Wraps one page in its own navigation stack, copying its icon but leaving the title empty.
 */
using Microsoft.Maui.Controls;

namespace de.brasavik.qualanor.aldaria.mobile.Views
{
    public class TabWrapperPage : NavigationPage
    {
        public TabWrapperPage(Page page)
        {
            Title = null;
            IconImageSource = page.IconImageSource;
            PushAsync(page);
        }
    }
}
