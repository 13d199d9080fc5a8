/*
 * Creates a new context from the supplied factory on every call and reports healthy when the
 * database exists. It attaches the server, catalog and user ID read from the connection string,
 * turns any exception into an unhealthy result, and disposes the context whenever the factory
 * returned one.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;

namespace de.brasavik.s3.common.HealthCheck
{
    public class DbContextHealthCheck<T> : IHealthCheck
        where T : DbContext
    {
        public Func<T> ContextBuilder { get; protected set; }

        public DbContextHealthCheck(Func<T> contextBuilder)
        {
            ContextBuilder = contextBuilder;
        }

        public HealthCheckResult CheckHealth()
        {
            T context = null;

            try
            {
                context = ContextBuilder.Invoke();

                var result = context.Database.Exists()
                    ? HealthCheckResult.Healthy()
                    : HealthCheckResult.Unhealthy("Die Datenbank existiert nicht.");

                // Parsed after the existence check, so a connection string not in SQL Server
                // format throws here and the catch reports unhealthy even when the database
                // exists.
                var connectionParameters = new SqlConnectionStringBuilder(context.Database.Connection.ConnectionString);

                return result
                    .AddData("DataSource", connectionParameters.DataSource)
                    .AddData("InitialCatalog", connectionParameters.InitialCatalog)
                    .AddData("UserID", connectionParameters.UserID);
            }
            catch(Exception ex)
            {
                return HealthCheckResult.Unhealthy(ex);
            }
            finally
            {
                context?.Dispose();
            }
        }
    }
}
