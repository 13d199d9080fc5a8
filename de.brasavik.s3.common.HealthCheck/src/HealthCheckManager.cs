/*
 * Registers named synchronous and asynchronous checks through chainable AddHealthCheck calls and
 * runs them all in CheckHealth. Synchronous checks run one after another on the caller.
 * Asynchronous ones are started together, each raced against its own timeout, and awaited as a
 * group. Exceptions and timeouts become unhealthy results, and every result is stored under its
 * check's name in one dictionary, which is wrapped with Description and Assembly in a
 * HealthCheckSummary. Names must be unique across both kinds, because a repeated name makes the
 * dictionary insert throw ArgumentException out of CheckHealth.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace de.brasavik.s3.common.HealthCheck
{
    public class HealthCheckManager
    {
        public string Description { get; private set; }

        /// <summary>
        /// Copied into each asynchronous entry at registration when no timeout is given, so later
        /// changes do not affect entries already added.
        /// </summary>
        public int DefaultTimeoutMillis { get; protected set; }
        public Assembly Assembly { get; protected set; }

        protected class HealthCheckEntry
        {
            public string Name { get; protected set; }
            public IHealthCheck HealthCheck { get; protected set; }

            public HealthCheckEntry(string name, IHealthCheck healthCheck)
            {
                Name = name;
                HealthCheck = healthCheck;
            }
        }

        protected class AsyncHealthCheckEntry
        {
            public string Name { get; protected set; }
            public IAsyncHealthCheck HealthCheck { get; protected set; }
            public int TimeoutMillis { get; protected set; }

            public AsyncHealthCheckEntry(string name, IAsyncHealthCheck healthCheck, int timeoutMillis)
            {
                Name = name;
                HealthCheck = healthCheck;
                TimeoutMillis = timeoutMillis;
            }
        }

        private readonly ICollection<HealthCheckEntry> healthChecks = new List<HealthCheckEntry>();
        private readonly ICollection<AsyncHealthCheckEntry> asyncHealthChecks = new List<AsyncHealthCheckEntry>();

        public HealthCheckManager(Assembly assembly, int defaultTimeoutMillis = 5000, string description = null)
        {
            Description = description;
            DefaultTimeoutMillis = defaultTimeoutMillis;
            Assembly = assembly;
        }

        /// <summary>
        /// The int cast truncates fractional milliseconds, e.g. a TimeSpan of 1.9 ms becomes 1.
        /// </summary>
        public HealthCheckManager(Assembly assembly, TimeSpan defaultTimeout, string description = null) 
            : this(assembly, (int)defaultTimeout.TotalMilliseconds, description)
        {
        }

        public HealthCheckManager AddHealthCheck(string name, IHealthCheck healthCheck)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            if (healthCheck == null)
                throw new ArgumentNullException(nameof(healthCheck));

            healthChecks.Add(new HealthCheckEntry(name, healthCheck));
            return this;
        }

        public HealthCheckManager AddHealthCheck(string name, IAsyncHealthCheck healthCheck, int? timeoutMillis = null)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            if (healthCheck == null)
                throw new ArgumentNullException(nameof(healthCheck));

            // The timeout is fixed per entry here; null falls back to DefaultTimeoutMillis, e.g.
            // 5000 with the first constructor's default.
            asyncHealthChecks.Add(new AsyncHealthCheckEntry(name, healthCheck, timeoutMillis ?? DefaultTimeoutMillis));
            return this;
        }

        public HealthCheckManager AddHealthCheck(string name, IAsyncHealthCheck healthCheck, TimeSpan timeout)
        {
            return AddHealthCheck(name, healthCheck, (int) timeout.TotalMilliseconds);
        }

        public async Task<HealthCheckSummary> CheckHealth()
        {
            var results = new Dictionary<string, HealthCheckResult>();

            // Runs in registration order; an exception from a check is recorded as unhealthy
            // instead of stopping the loop.
            foreach (var healthCheckEntry in healthChecks)
            {
                try
                {
                    var result = healthCheckEntry.HealthCheck.CheckHealth();
                    results.Add(healthCheckEntry.Name, result);
                }
                catch (Exception ex)
                {
                    results.Add(healthCheckEntry.Name, HealthCheckResult.Unhealthy(ex));
                }
            }
            
            // Select is lazy, so each lambda starts only when Task.WhenAll enumerates the
            // sequence. CheckHealthAsync then runs synchronously up to its first await, so
            // blocking work there delays the start of the next check, and this check's timeout
            // only begins once it has returned a task.
            var tasks = asyncHealthChecks.Select(async entry => 
            {
                var cancellationTokenSource = new CancellationTokenSource();

                try
                {
                    var cancellationToken = cancellationTokenSource.Token;
                    var healthCheckTask = entry.HealthCheck.CheckHealthAsync(cancellationToken);

                    // The delay shares the token, so cancelling in finally ends a pending delay
                    // when the check wins; a negative timeout other than -1 throws here and is
                    // reported as unhealthy.
                    var timeoutTask = Task.Delay(entry.TimeoutMillis, cancellationToken);
                    var completedTask = await Task.WhenAny(healthCheckTask, timeoutTask)
                        .ConfigureAwait(false);

                    if (completedTask == healthCheckTask)
                    {
                        // Already completed, so this await returns at once with the result or
                        // rethrows the check's exception into the catch below.
                        var healthCheckResult = await healthCheckTask;
                        return (entry.Name, healthCheckResult);
                    }

                    var timeoutHealthCheckResult = HealthCheckResult.Unhealthy($"Exceution timed out after {entry.TimeoutMillis} milliseconds.");
                    return (entry.Name, timeoutHealthCheckResult);
                }
                catch (Exception ex)
                {
                    return (entry.Name, HealthCheckResult.Unhealthy(ex));
                }
                finally
                {
                    // Runs on every path: after a timeout it signals the still-running check to
                    // stop, and after a completed check it ends the delay; an abandoned check task
                    // is not awaited further.
                    cancellationTokenSource.Cancel();
                }
            });
            
            // Results come back as (name, result) tuples in the order of the registered entries.
            var asyncResults = await Task.WhenAll(tasks);

            foreach((string healthCheckName, HealthCheckResult healthCheckResult) in asyncResults)
            {
                results.Add(healthCheckName, healthCheckResult);
            }

            return new HealthCheckSummary(Description, results, Assembly);
        }
    }
}
