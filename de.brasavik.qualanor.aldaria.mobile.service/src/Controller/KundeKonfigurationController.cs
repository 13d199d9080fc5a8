/*
 * Exposes KundeKonfiguration rows read-only to authenticated callers. List requests return only
 * rows whose User_SID is the caller's. A single-row Lookup instead requires the row's Kundennummer
 * to be among the caller's UserCredits, which it reads through the separate context db.
 */
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using de.brasavik.common.mobile.service;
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
    public class KundeKonfigurationController : ReadOnlyTableControllerBase<KundeKonfiguration>
    {
        /// <summary>
        /// This helper context is used for the UserCredits query in Lookup. It is distinct from the
        /// DataContext that backs DomainManager.
        /// </summary>
        private DataContext db = new DataContext("ConnectionString");

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<KundeKonfiguration>(DataContext, Request, true);
        }

        protected override IQueryable<KundeKonfiguration> Query()
        {
            var query = base.Query();
            var user_sid = de.brasavik.common.mobile.service.helper.UserHelper.GetUserID(this.User);
            // Listing checks ownership by User_SID alone. Credited customer numbers are not
            // consulted here.
            return query.Where(x => x.User_SID == user_sid);
        }

        protected override SingleResult<KundeKonfiguration> Lookup(string id)
        {
            var returnValue = base.Lookup(id);
            //check credentials
            var user_sid = de.brasavik.common.mobile.service.helper.UserHelper.GetUserID(this.User);
            var kundennummern = db.UserCredits.Where(x => x.User_SID == user_sid).Select(x => x.Kundennummer).Distinct().ToList();
            // Example: with credits 1001 and 1002, a row with Kundennummer 1002 passes, while 1003
            // ends in 401. The row's User_SID plays no part in this check.
            if (kundennummern.Any(y => y == returnValue.Queryable.SingleOrDefault()?.Kundennummer))
            {
                return returnValue;
            }
            throw new HttpResponseException(Request.CreateUnauthorizedResponse());
        }
    }
}
