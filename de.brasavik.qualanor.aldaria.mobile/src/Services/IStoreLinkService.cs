/*
 * Declares one method that returns a Uri for the store, or null.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Services;

public interface IStoreLinkService
{
    Uri? GetStoreUri();
}
