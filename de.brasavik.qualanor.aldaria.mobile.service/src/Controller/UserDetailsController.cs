/*
 * Exposes UserDetails read-only to authenticated callers and limits both listing and single
 * lookups to rows whose User_SID matches the caller's ID. Initialize gives each request its own
 * context and domain manager, and Query and Lookup narrow the base results.
 */
namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web.Http;
    using System.Web.Http.Controllers;
    using System.Web.Http.OData;
    using Microsoft.Azure.Mobile.Server;
    using de.brasavik.common.mobile.service;
    using de.brasavik.qualanor.aldaria.mobile.service.data;
    using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
    using de.brasavik.common.mobile.service.helper;

    [Authorize]
    public class UserDetailsController: ReadOnlyTableControllerBase<UserDetails>
    {
        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            DataContext context = new DataContext("ConnectionString");
            base.DataContext = context;
            base.DomainManager = new EntityDomainManager<UserDetails>(context, Request,true);
        }

        protected override IQueryable<UserDetails> Query()
        {
            var query = base.Query();

            // Only the caller's own rows are listed, matched by the ID UserHelper takes from the
            // request's identity.
            Guid? user_sid = UserHelper.GetUserID(User);
            return query.Where(x => x.User_SID == user_sid);
        }

        protected override SingleResult<UserDetails> Lookup(string id)
        {
            SingleResult<UserDetails> sr = base.Lookup(id);
            Guid? user_sid = UserHelper.GetUserID(User);
            // SingleOrDefault runs the lookup. When no row matches, entity_sid is null, so a
            // caller with an ID is refused with 401.
            Guid? entity_sid = sr.Queryable.SingleOrDefault()?.User_SID;
            if (user_sid == entity_sid)
            {
                return sr;
            }
            throw new HttpResponseException(this.Request.CreateUnauthorizedResponse());
        }
    }
}
