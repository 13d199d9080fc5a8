/*
 * Validates one fixed data object with a FluentValidation validator on each call. It returns
 * healthy when the object is valid, and otherwise unhealthy with the description, which falls back
 * to a default text when null.
 */
using FluentValidation;
using System.Linq;

namespace de.brasavik.s3.common.HealthCheck
{
    public class ValidationHealthCheck<T> : IHealthCheck
    {
        public T Data { get; protected set; }
        public AbstractValidator<T> Validator { get; protected set; }
        public string Description { get; protected set; }

        public ValidationHealthCheck(T data, AbstractValidator<T> validator, string description = null)
        {
            Data = data;
            Validator = validator;
            Description = description ?? "Validierung fehlgeschlagen.";
        }

        public HealthCheckResult CheckHealth()
        {
            var result = Validator.Validate(Data);

            if (result.IsValid)
                return HealthCheckResult.Healthy();

            var healthCheckResult = HealthCheckResult.Unhealthy(Description);

            // Grouping by property puts all messages of one property under one key, e.g. two
            // failed rules on Email give one Email entry holding both messages.
            foreach (var propertyErrors in result.Errors.GroupBy(x => x.PropertyName))
            {
                healthCheckResult = healthCheckResult.AddData(propertyErrors.Key, propertyErrors.Select(x => x.ErrorMessage).ToList());
            }

            return healthCheckResult;
        }
    }
}
