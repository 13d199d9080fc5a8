/*
 * Exposes every LandKonfiguration row read-only to authenticated callers. No Query or Lookup
 * override restricts the rows by user.
 */
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using de.brasavik.common.mobile.service;
using Microsoft.Azure.Mobile.Server;
using Microsoft.Azure.Mobile.Server.Tables;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    [Authorize]
    public class LandKonfigurationController : ReadOnlyTableControllerBase<LandKonfiguration>
    {
        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            // After base.Initialize sets Request, a new context and that request go to the domain
            // manager with soft delete enabled.
            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<LandKonfiguration>(DataContext, Request, true);
        }
    }
}
