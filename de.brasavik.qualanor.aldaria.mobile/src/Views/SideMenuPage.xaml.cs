/*
 * A flyout menu page that, when its menu is opened on iOS, broadcasts an unfocus message through
 * the default weak-reference messenger to whatever has registered for it.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;

namespace de.brasavik.qualanor.aldaria.mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenuPage : FlyoutPage
    {
        public SideMenuPage()
        {
            InitializeComponent();

            // Subscribed once here, so the handler runs on every open and every close of the
            // flyout.
            this.IsPresentedChanged += OnIsPresentedChanged;
        }

        void OnIsPresentedChanged(object sender, EventArgs e)
        {
            // Closing the menu sends nothing, and on other platforms no message is sent at all.
            if (IsPresented)
            {
                if(DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // The entry screens drop focus so the keyboard does not cover the menu.
                    WeakReferenceMessenger.Default.Send(new SpulennummerEntyFocusMessage(FocusChange.Unfocus));
                }
            }
        }
    }
}
