/*
 * Code-behind for a content page whose layout is compiled from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace de.brasavik.qualanor.aldaria.mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenuPageMaster : ContentPage
    {
        public SideMenuPageMaster()
        {
            // Builds the page's XAML-declared elements when the page is constructed.
            InitializeComponent();
        }
    }
}
