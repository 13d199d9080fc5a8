/*
 * Reports whether the device is online; every sync and push call checks it first.
 */
namespace de.brasavik.common.mobile.service
{
    public interface IConnectionChecker
    {
        bool IsConnected { get; }
    }
}
