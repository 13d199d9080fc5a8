/*
 * Ends the app by finishing the stored activity context and every activity below it that shares
 * its affinity.
 */
using Android.App;
using de.brasavik.qualanor.aldaria.mobile.Android;
using de.brasavik.qualanor.aldaria.mobile.Services;

namespace de.brasavik.qualanor.aldaria.mobile.Services
{
    public class FinishServiceImplementation : IFinishServiceImplementation
    {
        public void Finish()
        {
            ((Activity)MainApplication.ActivityContext).FinishAffinity();
        }
    }
}
