/*
 * Declares one method that takes an exception and returns nothing.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Services;

public interface IErrorHandler
{
    void HandleError(Exception ex);
}
