/*
 * Async check; the manager cancels the token once it finishes or times out.
 */
using System.Threading;
using System.Threading.Tasks;

namespace de.brasavik.s3.common.HealthCheck
{
    public interface IAsyncHealthCheck
    {
        Task<HealthCheckResult> CheckHealthAsync(CancellationToken cancellationToken = default);
    }
}
