/*
 * Serves project reels read-only and only to their owner. Query narrows the base query to rows
 * whose User_SID equals the caller's ID from UserHelper, and Lookup lets a single record through
 * only if it belongs to the caller.
 */
using de.brasavik.common.mobile.service.helper;
using de.brasavik.common.mobile.service;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Microsoft.Azure.Mobile.Server.Config;
using Microsoft.Azure.Mobile.Server.Tables;
using Microsoft.Azure.Mobile.Server;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Results;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    [Authorize]
    public class ProjektSpuleController : ReadOnlyTableControllerBase<ProjektSpule>
    {
        DataContext db;
        public ProjektSpuleController() : base()
        {
            db = new DataContext("ConnectionString");
        }

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<ProjektSpule>(DataContext, Request, enableSoftDelete: true);
        }

        protected override IQueryable<ProjektSpule> Query()
        {
            var returnValue = base.Query();
            var user_sid = UserHelper.GetUserID(User);
            return
                 returnValue.Where(x => x.User_SID == user_sid);
        }

        /// <summary>
        /// An unknown id passes only when the caller ID is null. Otherwise an unknown id answers
        /// 401, just as a record owned by another user does, so a caller cannot tell a missing id
        /// from someone else's record.
        /// </summary>
        protected override SingleResult<ProjektSpule> Lookup(string id)
        {
            var returnValue = base.Lookup(id);

            var user_sid = UserHelper.GetUserID(User);

            var Element = returnValue.Queryable.FirstOrDefault();

            if (Element == null ? user_sid == null : Element.User_SID == user_sid)
                return returnValue;
            else
                throw new HttpResponseException(Request.CreateUnauthorizedResponse());

        }
    }
}
