using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Microsoft.Azure.Mobile.Server.Config;
using Microsoft.Azure.Mobile.Server;
using Microsoft.Azure.Mobile.Server.Tables;
using Microsoft.Azure.Mobile.Server.Entity;
using qualanor.renvizo.Model.Source.Common.Log4Net;
using GoogleApi;
using GoogleApi.Entities.Maps.Geocoding;
using GoogleApi.Entities.Maps.Geocoding.Address.Request;
using GoogleApi.Entities.Maps.Geocoding.FindTimeZone.Request;
using de.brasavik.qualanor.aldaria.mobile.service.Controllers;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
  /// <summary>
  /// Postal codes are read-only for authenticated callers. Writes get 403 from
  /// ReadOnlyTableControllerBase2.
  /// </summary>
  [Authorize]
  public class PostleitzahlController : ReadOnlyTableControllerBase2<Postleitzahl>
  {
    protected override void Initialize(HttpControllerContext controllerContext)
    {
      base.Initialize(controllerContext);

      // This replaces the context and domain manager that the base initialisation has just
      // created. Soft delete stays on, so rows marked deleted are filtered out.
      DataContext = new DataContext("ConnectionString");
      DomainManager = new EntityDomainManager<Postleitzahl>(DataContext, Request, enableSoftDelete: true);
    }
  }
}
