/*
 * Turns a name-to-result dictionary into a list of result items, adding a description and the
 * assembly's name and version. IsHealthy is true only if every item is healthy, which includes the
 * case of no results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace de.brasavik.s3.common.HealthCheck
{
    public class HealthCheckSummary
    {
        public string Name { get; set; }
        public string Version { get; set; }

        public string Description { get; set; }
        public bool IsHealthy => Results.All(x => x.IsHealthy);
        public IEnumerable<HealthCheckResultItem> Results { get; set; } = new List<HealthCheckResultItem>();

        public HealthCheckSummary(string description, IDictionary<string, HealthCheckResult> healthCheckResults, Assembly assembly)
        {
            if (healthCheckResults == null) 
                throw new ArgumentNullException(nameof(healthCheckResults));

            // A null assembly leaves Name and Version null.
            this.Name = assembly?.GetName().Name;
            this.Version = assembly?.GetName().Version.ToString();

            this.Description = description;

            // The projection is not materialized: each enumeration of Results re-reads the passed
            // dictionary and creates new item objects, so later changes to that dictionary show up
            // here.
            this.Results = healthCheckResults.Select(x => new HealthCheckResultItem
            {
                Name = x.Key,
                IsHealthy = x.Value.IsHealthy,
                Description = x.Value.Description,
                Exception = x.Value.Exception,
                Data = x.Value.Data
            });
        }

        public class HealthCheckResultItem
        {
            public string Name { get; set; }
            public bool IsHealthy { get; set; }
            public string Description { get; set; }
            public Exception Exception { get; set; }
            public IReadOnlyDictionary<string, object> Data { get; set; }
        }
    }
}
