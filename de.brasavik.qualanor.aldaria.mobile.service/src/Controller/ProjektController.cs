/*
 * Two read-only table controllers expose Projekt and ProjektKonfiguration rows to signed-in users.
 * Each adds the caller's User_SID to list queries and refuses a single-row lookup with 401 unless
 * the row belongs to the caller. Both build their data context and a soft-delete domain manager in
 * Initialize, which the base query and lookup depend on.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.OData;
using Microsoft.Azure.Mobile.Server;

using de.brasavik.common.mobile.service.helper;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using de.brasavik.common.mobile.service;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    [Authorize]
    public class ProjektController : ReadOnlyTableControllerBase<Projekt>
    {
        DataContext db;

        public ProjektController()
        {
            db = new DataContext("ConnectionString");
        }

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);

            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<Projekt>(DataContext, Request, enableSoftDelete: true);
        }

        // GET tables/Projekt
        protected override IQueryable<Projekt> Query()
        {
            var query = base.Query();
            var user_sid = UserHelper.GetUserID(this.User);

            // The owner filter is composed into the database query, so only the caller's projects
            // are returned, paged and counted.
            return query.Where(x => x.User_SID == user_sid);
        }

        // GET tables/Projekt/48D68C86-6EA6-4C25-AA33-223FC9A27959
        protected override SingleResult<Projekt> Lookup(string id)
        {
            var query = base.Lookup(id);
            var user_sid = UserHelper.GetUserID(this.User);

            // Compares only the first matching row. A missing id gives null, which fails the
            // comparison and returns 401 rather than 404.
            if (query.Queryable.FirstOrDefault()?.User_SID == user_sid)
            {
                return query;
            }
            else
            {
                throw new HttpResponseException(this.Request.CreateUnauthorizedResponse());
            }
        }
    }

    /// <summary>
    /// Same owner rules as ProjektController, applied to project configuration rows.
    /// </summary>
    [Authorize]
    public class ProjektKonfigurationController : ReadOnlyTableControllerBase<ProjektKonfiguration>
    {
        DataContext db;

        public ProjektKonfigurationController()
        {
            db = new DataContext("ConnectionString");
        }

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);

            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<ProjektKonfiguration>(DataContext, Request, enableSoftDelete: true);
        }

        // GET tables/ProjektKonfiguration
        protected override IQueryable<ProjektKonfiguration> Query()
        {
            var query = base.Query();
            var user_sid = UserHelper.GetUserID(this.User);

            // This filter limits configuration lists to rows owned by the calling user.
            return query.Where(x => x.User_SID == user_sid);
        }

        // GET tables/ProjektKonfiguration/48D68C86-6EA6-4C25-AA33-223FC9A27959
        protected override SingleResult<ProjektKonfiguration> Lookup(string id)
        {
            var query = base.Lookup(id);
            var user_sid = UserHelper.GetUserID(this.User);

            // This check refuses unknown and foreign ids alike with 401 Unauthorized.
            if (query.Queryable.FirstOrDefault()?.User_SID == user_sid)
            {
                return query;
            }
            else
            {
                throw new HttpResponseException(this.Request.CreateUnauthorizedResponse());
            }
        }
    }


}
