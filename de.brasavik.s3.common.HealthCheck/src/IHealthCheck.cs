/*
 * Synchronous check; the manager turns thrown exceptions into unhealthy results.
 */
namespace de.brasavik.s3.common.HealthCheck
{
    public interface IHealthCheck
    {
        HealthCheckResult CheckHealth();
    }
}
