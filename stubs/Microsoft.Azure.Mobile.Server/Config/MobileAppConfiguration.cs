// Stand-in for MobileAppConfiguration of the Azure Mobile Apps server SDK (not served here): maps
// the route "Tables" = tables/{controller}/{id} for the table controllers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Routing;

namespace Microsoft.Azure.Mobile.Server.Config
{
  public class MobileAppConfiguration
  {
    /// <summary>
    /// Always maps just the tables route, whereas the SDK's ApplyTo applies only the features set
    /// up beforehand, such as those added by UseDefaultConfiguration or AddTables.
    /// </summary>
    public void ApplyTo(HttpConfiguration config)
    {
      config.Routes.MapHttpRoute("Tables", "tables/{controller}/{id}",
        new { id = RouteParameter.Optional }, new { controller = new TableControllerConstraint(config) });
    }

    /// <summary>
    /// The route takes only controllers derived from TableController&lt;T&gt;.
    /// </summary>
    private class TableControllerConstraint : IHttpRouteConstraint
    {
      private readonly HttpConfiguration _config;
      private HashSet<string> _names;

      public TableControllerConstraint(HttpConfiguration config)
      {
        _config = config;
      }

      public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values, HttpRouteDirection routeDirection)
      {
        if (_names == null)
        {
          var types = _config.Services.GetHttpControllerTypeResolver().GetControllerTypes(_config.Services.GetAssembliesResolver());
          _names = new HashSet<string>(types.Where(IsTableController).Select(t => t.Name.Substring(0, t.Name.Length - "Controller".Length)), StringComparer.OrdinalIgnoreCase);
        }
        return values.TryGetValue(parameterName, out object name) && _names.Contains(name as string ?? "");
      }

      private static bool IsTableController(Type type)
      {
        for (Type t = type; t != null; t = t.BaseType)
        {
          if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(TableController<>))
          {
            return true;
          }
        }
        return false;
      }
    }
  }
}
