using System;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace de.brasavik.qualanor.aldaria.mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenuPage : FlyoutPage
    {
        public SideMenuPage()
        {
            InitializeComponent();

            this.IsPresentedChanged += OnIsPresentedChanged;
        }

        void OnIsPresentedChanged(object sender, EventArgs e)
        {
            // Only opening triggers the unfocus; closing the panel sends nothing.
            if (IsPresented)
            {
                if(Device.RuntimePlatform == Device.iOS)
                {
                    // Sender and message strings must match the subscriber's exact pair, or no one
                    // receives it; the entry screen then drops focus so the keyboard does not
                    // cover the menu.
                    MessagingCenter.Send<string, string>("SpuleManuellPage", "SpulennummerEntryUnFocus", "Focus");
                }
            }
        }
    }
}
