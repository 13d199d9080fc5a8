/*
 * Exposes AbholadresseKonfiguration rows read-only to authenticated callers. A row is visible only
 * if its Kundennummer appears in the caller's UserCredits or its User_SID is the caller's.
 * Initialize binds the table's DomainManager to one DataContext, while the field db, a second
 * context, only reads UserCredits for Query and Lookup. Lookup applies the same rule to a single
 * id and answers 401 when the row fails it.
 */
using de.brasavik.common.mobile.service;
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
    public class AbholadresseKonfigurationController : ReadOnlyTableControllerBase<AbholadresseKonfiguration>
    {
        /// <summary>
        /// This second context is created with the controller and released in Dispose. It serves
        /// only the UserCredits reads and is separate from the DataContext behind DomainManager.
        /// </summary>
        private DataContext db = new DataContext("ConnectionString");

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            // base.Initialize runs first so that Request is set before it is handed to the domain
            // manager.
            base.Initialize(controllerContext);
            DataContext = new DataContext("ConnectionString");
            // The trailing true is EntityDomainManager's soft-delete flag.
            DomainManager = new EntityDomainManager<AbholadresseKonfiguration>(DataContext, Request, true);
        }

        // GET tables/AbholadresseKonfiguration
        protected override IQueryable<AbholadresseKonfiguration> Query()
        {
            var query = base.Query();
            var user_sid = de.brasavik.common.mobile.service.helper.UserHelper.GetUserID(this.User);
            var kundennummern = db.UserCredits.Where(x => x.User_SID == user_sid).Select(x => x.Kundennummer).Distinct().ToList();
            // A row is visible if its customer number is credited to the user or the user owns it
            // directly. The customer numbers are materialised first so EF can translate Contains into an IN
            // list. An empty list leaves only owned rows.
            query = query.Where(x => kundennummern.Contains(x.Kundennummer) || x.User_SID == user_sid);
            return query;
        }

        // GET tables/AbholadresseKonfiguration/48D68C86-6EA6-4C25-AA33-223FC9A27959
        protected override SingleResult<AbholadresseKonfiguration> Lookup(string id)
        {
            var returnValue = base.Lookup(id);
            //check credentials
            var user_sid = de.brasavik.common.mobile.service.helper.UserHelper.GetUserID(this.User);
            var kundennummern = db.UserCredits.Where(x => x.User_SID == user_sid).Select(x => x.Kundennummer).Distinct().ToList();
            // The row is allowed if its Kundennummer is among the credited numbers or its User_SID
            // equals the caller's. For an unknown id, both sides compare against null.
            if (kundennummern.Any(y => y == returnValue.Queryable.SingleOrDefault()?.Kundennummer) || user_sid == returnValue.Queryable.SingleOrDefault()?.User_SID)
            {
                return returnValue;
            }
            // A row that fails the check is not filtered out. The request is rejected with a 401
            // built from the current request.
            throw new HttpResponseException(Request.CreateUnauthorizedResponse());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only db is disposed here. The DataContext assigned in Initialize is not touched
                // by this method.
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
