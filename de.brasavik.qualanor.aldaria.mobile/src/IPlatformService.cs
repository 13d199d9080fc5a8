/*
 * Declares a platform hook that returns the sync store as a string.
 */
namespace de.brasavik.qualanor.aldaria.mobile
{
	public interface IPlatformService
	{
		string GetSyncStore();
	}
}
