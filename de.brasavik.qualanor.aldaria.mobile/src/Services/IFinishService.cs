/*
 * Pairs the app-facing finish contract with a separate contract for the platform implementation it
 * delegates to.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Services
{
	public interface IFinishService
    {
        void Finish();
    }

    public interface IFinishServiceImplementation
    {
        void Finish();
    }
}
