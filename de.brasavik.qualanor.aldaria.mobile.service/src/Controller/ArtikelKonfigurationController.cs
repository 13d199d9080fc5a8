/*
 * Serves ArtikelKonfiguration rows read-only to authorized callers: insert, update and delete are
 * refused with 403 by the base class, while reads go through an Entity Framework domain manager
 * over the ConnectionString database with soft delete on.
 */
using de.brasavik.common.mobile.service;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Microsoft.Azure.Mobile.Server;
using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
  [Authorize]
  public class ArtikelKonfigurationController : ReadOnlyTableControllerBase<ArtikelKonfiguration>
  {
    protected override void Initialize(HttpControllerContext controllerContext)
    {
      base.Initialize(controllerContext);

      DataContext = new DataContext("ConnectionString");
      DomainManager = new EntityDomainManager<ArtikelKonfiguration>(DataContext, Request, enableSoftDelete: true);
    }
  }
}
