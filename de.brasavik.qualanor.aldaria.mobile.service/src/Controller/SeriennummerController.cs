/*
 * Serves Seriennummer records read-only to authenticated callers through the shared table
 * controller base, which Initialize sets up for each request.
 */
namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    using System.Data.Entity;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web.Http;
    using System.Web.Http.Controllers;
    using System.Web.Http.OData;
    using Microsoft.Azure.Mobile.Server;
    using de.brasavik.common.mobile.service;
    using de.brasavik.qualanor.aldaria.mobile.service.data;
    using de.brasavik.qualanor.aldaria.mobile.service.data.Models;

    [Authorize]
    public class SeriennummerController: ReadOnlyTableControllerBase<Seriennummer >
    {     

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            DataContext context = new DataContext("ConnectionString");
            base.DataContext = context;
            // Each initialization creates its own DataContext for the base class and domain
            // manager. The true argument enables soft delete in EntityDomainManager.
            base.DomainManager = new EntityDomainManager<Seriennummer >(context, Request,true);
        }
    }
}
