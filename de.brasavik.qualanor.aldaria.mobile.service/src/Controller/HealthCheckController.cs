/*
 * Exposes an anonymous GET endpoint that runs, when the path secret equals the HealthCheckSecret
 * app setting, two checks through HealthCheckManager: opening a DataContext and validating
 * required app settings with FluentValidation. The JSON result carries a description of the
 * database connection in use.
 */
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.s3.common.HealthCheck;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
  [AllowAnonymous]
  public class HealthCheckController : ApiController
  {
    /// <summary>
    /// Validates the process-wide AppSettings with SettingsValidator and passes the German text to
    /// the base as its failure message.
    /// </summary>
    internal class SettingsHealthCheck : ValidationHealthCheck<NameValueCollection>
    {
      public SettingsHealthCheck() :
        base(ConfigurationManager.AppSettings, new SettingsValidator(), "Validierung der Web.config ist fehlgeschlagen.")
      {
      }
    }

    internal class SettingsValidator : AbstractValidator<NameValueCollection>
    {
      public SettingsValidator()
      {
        // A missing key makes the indexer return null; NotEmpty fails on null, empty or whitespace
        // values, and OverridePropertyName reports each failure under the key name rather than the
        // lambda text.
        this.RuleFor(x => x["MS_SigningKey"]).NotEmpty().OverridePropertyName("MS_SigningKey");
        this.RuleFor(x => x["EMA_RuntimeUrl"]).NotEmpty().OverridePropertyName("EMA_RuntimeUrl");
        this.RuleFor(x => x["MS_NotificationHubName"]).NotEmpty().OverridePropertyName("MS_NotificationHubName");
        this.RuleFor(x => x["SigningKey"]).NotEmpty().OverridePropertyName("SigningKey");
        this.RuleFor(x => x["ValidAudience"]).NotEmpty().OverridePropertyName("ValidAudience");
        this.RuleFor(x => x["ValidIssuer"]).NotEmpty().OverridePropertyName("ValidIssuer");
        this.RuleFor(x => x["ClientApiKey"]).NotEmpty().OverridePropertyName("ClientApiKey");
        this.RuleFor(x => x["HealthCheckSecret"]).NotEmpty().OverridePropertyName("HealthCheckSecret");
        this.RuleFor(x => x["MinimumVersion"]).NotEmpty().Must(x => Version.TryParse(x, out _)).WithMessage("Invalid version string.").OverridePropertyName("MinimumVersion");
      }
    }

    [HttpGet]
    [Route("health/{secret}")]
    public async Task<IHttpActionResult> HealthCheck(string secret)
    {
      // A wrong secret answers 401 before any check runs.
      if (secret != ConfigurationManager.AppSettings["HealthCheckSecret"])
      {
        return this.Unauthorized();
      }

      // The database check gets a factory, so the check itself creates its own DataContext instead
      // of using one from this controller.
      var result = await new HealthCheckManager(Assembly.GetExecutingAssembly(), 5000, this.GetDescription())
        .AddHealthCheck("Datenbank", new DbContextHealthCheck<DataContext>(() => new DataContext("ConnectionString")))
        .AddHealthCheck("Konfiguration", new SettingsHealthCheck())
        .CheckHealth();

      return this.Json(result);
    }

    private string GetDescription()
    {
      // A missing ConnectionString entry makes the indexer return null and this line throw; the
      // description lists server, database and user, but not the password.
      var connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
      var connectionInfo = new SqlConnectionStringBuilder(connectionString);
      var info = new List<string>
      {
        "DB-Server: " + connectionInfo.DataSource,
        "Datenbank: " + connectionInfo.InitialCatalog,
        "DB-User: " + connectionInfo.UserID
      };
      return string.Join(Environment.NewLine, info);
    }
  }
}
