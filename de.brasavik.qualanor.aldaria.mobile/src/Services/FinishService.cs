/*
 * Forwards each Finish call to the platform implementation that the Xamarin.Forms
 * DependencyService resolves once, in the constructor.
 */
using de.brasavik.qualanor.aldaria.mobile.Services;
using Xamarin.Forms;

namespace de.brasavik.qualanor.aldaria.mobile.Services
{
	public class FinishService : IFinishService
    {
        readonly IFinishServiceImplementation _finishService;

        IFinishServiceImplementation Implementation => _finishService;

        public FinishService()
        {
            // The lookup happens at construction, so the platform implementation must be
            // registered before this service is created.
            _finishService = DependencyService.Get<IFinishServiceImplementation>();
        }

        public void Finish()
        {
            Implementation.Finish();
        }
    }
}
