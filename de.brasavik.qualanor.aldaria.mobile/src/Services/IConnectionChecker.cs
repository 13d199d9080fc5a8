/*
 * Exposes one read-only flag saying whether a connection is currently available.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Services;

public interface IConnectionChecker
{
    bool IsConnected { get; }
}
