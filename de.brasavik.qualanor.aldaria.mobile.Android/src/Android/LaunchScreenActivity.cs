/*
 * Serves as the app's portrait-only launcher activity: it initializes Xamarin.Forms, then starts
 * MainActivity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using de.brasavik.qualanor.aldaria.mobile;

namespace de.brasavik.qualanor.aldaria.mobile.Android
{
    /// <summary>
    /// With NoHistory set, this activity leaves the back stack once MainActivity opens, so Back
    /// does not return to it.
    /// </summary>
    [Activity(Label = "QUALANOR aldaRia", Icon = "@drawable/ic_launcher", Theme = "@style/Theme.LaunchScreen",
            MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait, 
            ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LaunchScreenActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            InvokeMainActivity();
        }

        private void InvokeMainActivity()
        {
            // Task.Run lets OnCreate return first; RunOnUiThread then posts StartActivity back to
            // the UI thread.
            System.Threading.Tasks.Task.Run(() => 
            {
                RunOnUiThread(() =>
                {
                    StartActivity(new global::Android.Content.Intent(this, typeof(MainActivity)));
                });
            });
        }
    }
}
