/*
 * An immutable outcome of a health check, made only through the static factories; each result has
 * a health flag, an optional description and exception, and a data dictionary that is never null.
 * AddData copies the entries into a new dictionary and returns a new result, leaving the original
 * unchanged, so calls can be chained.
 */
using System;
using System.Collections.Generic;

namespace de.brasavik.s3.common.HealthCheck
{
    public class HealthCheckResult
    {
        public bool IsHealthy { get; }
        public string Description { get; }
        public Exception Exception { get; }
        public IReadOnlyDictionary<string, object> Data { get; }

        private HealthCheckResult(bool isHealthy, string description, Exception exception, IReadOnlyDictionary<string, object> data)
        {
            IsHealthy = isHealthy;
            Description = description;
            Exception = exception;
            Data = data ?? new Dictionary<string, object>();
        }

        public static HealthCheckResult Healthy() => new HealthCheckResult(true, null, null, null);

        public static HealthCheckResult Unhealthy(string description) => new HealthCheckResult(false, description, null, null);

        /// <summary>
        /// The description is the exception's message; a null exception gives an unhealthy result
        /// with neither.
        /// </summary>
        public static HealthCheckResult Unhealthy(Exception exception) => new HealthCheckResult(false, exception?.Message, exception, null);

        /// <summary>
        /// Returns a new result holding the data of this one plus the given entry.
        /// </summary>
        public HealthCheckResult AddData(string key, object value)
        {
            var data = new Dictionary<string, object>();
            foreach (var entry in Data)
                data[entry.Key] = entry.Value;
            // An existing key is overwritten: AddData("a", 1).AddData("a", 2) holds a = 2. A null
            // key throws, as Dictionary does.
            data[key] = value;
            return new HealthCheckResult(IsHealthy, Description, Exception, data);
        }
    }
}
