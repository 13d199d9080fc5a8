/*
 * Checks the service's health and version endpoints, and the nested settings validator on its own.
 * The validator is not reachable publicly, so it is created by reflection. It is run through the
 * generic validation health check on a hand-built set of settings.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Reflection;
using de.brasavik.qualanor.aldaria.mobile.service.Controller;
using de.brasavik.s3.common.HealthCheck;
using FluentValidation;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Service.Tests
{
    [Collection("service")]
    public class HealthAndVersionTests
    {
        readonly ServiceFixture f;
        public HealthAndVersionTests(ServiceFixture f) { this.f = f; }

        [Fact]
        public void Health_ReportsDatabaseAndConfigurationHealthy_AndNeedsTheSecret()
        {
            var response = f.Get("health/local-health");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var summary = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.True((bool)summary["IsHealthy"], summary.ToString());
            // Only the checks reported healthy are compared, sorted by name.
            Assert.Equal(new[] { "Datenbank", "Konfiguration" }, summary["Results"].Where(r => (bool)r["IsHealthy"]).Select(r => (string)r["Name"]).OrderBy(x => x));
            // A path segment other than the configured secret is refused.
            Assert.Equal(HttpStatusCode.Unauthorized, f.Get("health/falsch").StatusCode);
        }

        [Fact]
        public void Health_NamesAMissingAppSetting()
        {
            var settings = new NameValueCollection();
            // Every setting the validator checks is given except ClientApiKey. The result must
            // name exactly that key as the one problem.
            foreach (var key in new[] { "MS_SigningKey", "EMA_RuntimeUrl", "MS_NotificationHubName", "SigningKey", "ValidAudience", "ValidIssuer", "HealthCheckSecret" })
            {
                settings[key] = "x";
            }
            settings["MinimumVersion"] = "1.0.0";
            // SettingsValidator is a private nested type of HealthCheckController, hence the
            // reflection lookup and the cast.
            var validator = (AbstractValidator<NameValueCollection>)Activator.CreateInstance(typeof(HealthCheckController).GetNestedType("SettingsValidator", BindingFlags.NonPublic));
            var result = new ValidationHealthCheck<NameValueCollection>(settings, validator).CheckHealth();
            Assert.False(result.IsHealthy);
            Assert.Equal(new[] { "ClientApiKey" }, result.Data.Keys);
        }

        [Fact]
        public void Version_GivesMinimumVersionAndTexts()
        {
            var version = JObject.Parse(f.Get("api/version").Content.ReadAsStringAsync().Result);
            Assert.Equal("1.0.0", (string)version["Version"]);
            // Texts must come in this order, one per culture.
            Assert.Equal(new[] { "de", "en" }, version["Texts"].Select(t => (string)t["Culture"]));
            Assert.All(version["Texts"], t => Assert.False(string.IsNullOrEmpty((string)t["Title"]) || string.IsNullOrEmpty((string)t["Text"])));
        }
    }
}
