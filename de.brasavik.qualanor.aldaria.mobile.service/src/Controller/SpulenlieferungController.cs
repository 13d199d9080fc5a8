/*
 * Exposes Spulenlieferung rows read-only to authenticated callers, restricted to rows whose
 * User_SID equals the identifier UserHelper derives from the caller. Query applies this filter to
 * list requests. Lookup checks the single requested row and answers 401 when it does not match.
 * Customer credits are not considered.
 */
using de.brasavik.common.mobile.service;
using de.brasavik.common.mobile.service.helper;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Microsoft.Azure.Mobile.Server;
using Microsoft.Azure.Mobile.Server.Tables;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.OData;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    [Authorize]
    public class SpulenlieferungController : ReadOnlyTableControllerBase<Spulenlieferung>
    {
        private DataContext db = new DataContext("ConnectionString");

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<Spulenlieferung>(DataContext, Request, true);
        }

        protected override IQueryable<Spulenlieferung> Query()
        {
            var query = base.Query();
            var user_sid = UserHelper.GetUserID(this.User);
            return query.Where(x => x.User_SID == user_sid);
        }

        protected override SingleResult<Spulenlieferung> Lookup(string id)
        {
            var returnValue = base.Lookup(id);
            //check credentials
            var user_sid = UserHelper.GetUserID(this.User);
            // For an id with no row, SingleOrDefault yields null, so the comparison fails unless
            // the user id is itself null. The request then ends in 401 rather than an empty
            // result.
            if (user_sid == returnValue.Queryable.SingleOrDefault()?.User_SID)
            {
                return returnValue;
            }
            throw new HttpResponseException(Request.CreateUnauthorizedResponse());
        }
    }
}
