/*
 * Exposes every Artikel row read-only to authenticated callers with no per-user filter, because
 * neither Query nor Lookup is overridden. Initialize only binds an EntityDomainManager to a fresh
 * DataContext.
 */
using de.brasavik.common.mobile.service;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Microsoft.Azure.Mobile.Server;
using Microsoft.Azure.Mobile.Server.Tables;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    [Authorize]
    public class ArtikelController : ReadOnlyTableControllerBase<Artikel>
    {
        protected override void Initialize(HttpControllerContext controllerContext)
        {
            // base.Initialize must run before Request is passed to the domain manager.
            base.Initialize(controllerContext);
            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<Artikel>(DataContext, Request, true);
        }
    }
}
