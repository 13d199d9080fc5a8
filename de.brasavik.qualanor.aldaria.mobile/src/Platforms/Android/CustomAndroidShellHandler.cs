/*
 * Replaces the Android Shell renderer so that touching the flyout hides the on-screen keyboard.
 * The flyout renderer built by the base class gets a touch handler. That handler finds the focused
 * view of the current activity and asks the InputMethodManager to hide the keyboard for that
 * view's window.
 */
using Android.Content;
using Android.Views.InputMethods;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Platform;

namespace de.brasavik.qualanor.aldaria.mobile.Platforms.Android;

public class CustomAndroidShellHandler : Microsoft.Maui.Controls.Handlers.Compatibility.ShellRenderer
{
    protected override Microsoft.Maui.Controls.Platform.Compatibility.IShellFlyoutRenderer CreateShellFlyoutRenderer()
    {
        var renderer = base.CreateShellFlyoutRenderer();

        renderer.AndroidView.Touch += AndroidView_Touch;

        return renderer;
    }

    private void AndroidView_Touch(object sender, global::Android.Views.View.TouchEventArgs e)
    {
        // Leaving Handled false lets the flyout still process the touch; the handler only adds the
        // keyboard hiding.
        e.Handled = false;

        var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        if (activity != null)
        {
            var context = (Context)Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            var maybeInputMethodManager = context.GetSystemService(Context.InputMethodService);
            if (maybeInputMethodManager != null)
            {
                global::Android.Views.InputMethods.InputMethodManager inputMethodManager = (global::Android.Views.InputMethods.InputMethodManager)maybeInputMethodManager;

                // With no focused view nothing is hidden; flag 0 requests no special hide
                // behaviour.
                var v = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus;

                if (v != null && inputMethodManager != null)
                {
                    inputMethodManager.HideSoftInputFromWindow(v.WindowToken, 0);
                }
            }
        }
    }
}
