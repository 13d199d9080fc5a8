/*
 * Accepts add messages for reels in a project as insert-only records: reading, updating and
 * deleting all answer 403 Forbidden, so insert is the only operation clients can use. InsertAsync
 * first returns an already stored record for a repeated Id. Otherwise it resolves the project's
 * customer number and the caller's rights for that customer from the second database, and only if
 * both rights conditions hold does it store the item and push it by Message_ID. The field db,
 * opened in the constructor, serves the caller's Guid lookup and is released in Dispose, while
 * DataContext and DomainManager are set in Initialize.
 */
using Microsoft.Azure.Mobile.Server;
using Microsoft.Azure.Mobile.Server.Config;
using System.Web.Http;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using System.Data.Entity;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using System.Threading.Tasks;
using System.Web.Http.Results;
using Microsoft.Azure.Mobile.Server.Tables;
using de.brasavik.qualanor.aldaria.mobile.service.Controller.Extensions;
using System.Web.Http.Controllers;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Security.Claims;
using System.Security.Cryptography;
using de.brasavik.qualanor.aldaria.mobile.service.Helper;
using System.Net;
using System.Net.Http;
using System.Data.SqlTypes;
using de.brasavik.qualanor.renvizo.data.Models;
using System.Linq;
using System.Web;
using de.brasavik.common.mobile.service;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    [Authorize]
    public class ProjektSpuleAddMessageController : TableControllerBase<ProjektSpuleAddMessage>
    {
        /// <summary>
        /// Separate context from the DataContext property; here it is used only for GetUserId in
        /// InsertAsync and is disposed in Dispose.
        /// </summary>
        DataContext db;
        public ProjektSpuleAddMessageController() : base()
        {
            db = new DataContext("ConnectionString");
        }

        /// <summary>
        /// base.Initialize runs first because it sets the controller context from which Request is
        /// read. DataContext must exist before the EntityDomainManager that is built on it, and
        /// enableSoftDelete makes that manager flag deleted rows instead of removing them.
        /// </summary>
        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<ProjektSpuleAddMessage>(DataContext, Request, enableSoftDelete: true);
        }

        /// <summary>
        /// Refuses every read with 403, so stored messages cannot be listed. The reason phrase
        /// keeps only the text before the first line break, since an HTTP reason phrase cannot hold
        /// one; this text has no break, so it is used whole.
        /// </summary>
        protected override IQueryable<ProjektSpuleAddMessage> Query()
        {
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Abfragen von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Abfragen von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);
        }

        /// <summary>
        /// The 403 thrown here is what InsertAsync relies on: calling Lookup there turns a reused
        /// Id with a different Message_ID into a 403 response instead of a returned record.
        /// </summary>
        protected override SingleResult<ProjektSpuleAddMessage> Lookup(string id)
        {
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Abfragen von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Abfragen von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);
        }

        /// <summary>
        /// Returns the stored record on a repeated Id. Otherwise the insert is allowed only when
        /// the caller holds, for the project's customer number, SpulenstammdatenUndMietstatus plus
        /// either Projektadministration or Projektverwaltung; any other case answers 401.
        /// </summary>
        protected async override Task<ProjektSpuleAddMessage> InsertAsync(ProjektSpuleAddMessage item)
        {
            // A repeated Id returns the existing record before any rights check or push, which
            // makes resends idempotent. Only the same message (same Message_ID) gets it; any
            // other is refused like a lookup.
            if (DataContext.Set<ProjektSpuleAddMessage>().Any(i => i.Id == item.Id))
            {
                if (!DataContext.Set<ProjektSpuleAddMessage>().Any(i => i.Id == item.Id && i.Message_ID == item.Message_ID))
                {
                    return Lookup(item.Id).Queryable.Single();
                }
                return DataContext.Set<ProjektSpuleAddMessage>().Single(i => i.Id == item.Id);
            }
            // The nameidentifier claim, as a string, opens the second database for this caller;
            // the Guid used to match UserCredits comes separately from db.GetUserId.
            var user_sid = ((ClaimsPrincipal)User).FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value;

            string kundennummer = null;
            // Each query uses its own short-lived context that is disposed right after. A project
            // ID with no match yields a null customer number through ?., while more than one match
            // makes SingleOrDefault throw.
            using (var webDb = new de.brasavik.qualanor.renvizo.data.DataContext("ConnectionString", user_sid))
            {
                kundennummer = webDb.Projekt.SingleOrDefault(
                   x => x.ID == item.Projekt_ID)?.Kundennummer;
            }

            var user_sidGuid = db.GetUserId(HttpContext.Current.User.Identity);
            List<Guid> anwendungsrechte = null;
            using (var webDb = new de.brasavik.qualanor.renvizo.data.DataContext("ConnectionString", user_sid))
            {
                // Only the three relevant rights are fetched for this user and customer, so the
                // list holds nothing but those IDs.
                anwendungsrechte = webDb.UserCredits.Where(
              x => x.User_SID == user_sidGuid && (x.Anwendungsrecht_ID == RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus || x.Anwendungsrecht_ID == RenviZoAnwendungsrechte.Projektadministration || x.Anwendungsrecht_ID == RenviZoAnwendungsrechte.Projektverwaltung) && x.Kundennummer == kundennummer
              ).Select(x => x.Anwendungsrecht_ID).ToList();
            }

            // Example: Projektverwaltung plus SpulenstammdatenUndMietstatus passes, while
            // Projektadministration alone or SpulenstammdatenUndMietstatus alone ends in 401.
            if ((anwendungsrechte.Contains(RenviZoAnwendungsrechte.Projektadministration) || anwendungsrechte.Contains(RenviZoAnwendungsrechte.Projektverwaltung)) && anwendungsrechte.Contains(RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus))
            {
                try
                {
                    var returnValue = await base.InsertAsync(item);

                    // The main database is changed only after the insert has succeeded.
                    await this.PushProjektSpuleAddMessage(item.Message_ID);
                    return returnValue;
                }
                catch (Exception ex)
                {
                    // A message whose push failed is not kept, so that a resend pushes it again.
                    DataContext.Set<ProjektSpuleAddMessage>().Remove(item);
                    // SaveChanges writes the removal before the caught exception is thrown on to
                    // the client.
                    DataContext.SaveChanges();
                    throw ex;
                }
            }
            else
            {
                // Missing rights answer 401 Unauthorized, unlike the 403 of the unsupported
                // operations.
                var responseMsg2 = new HttpResponseMessage(HttpStatusCode.Unauthorized)
                {
                    Content = new StringContent("Für das Hinzufügen von Spulen zu einem Projekt benötigt der Benutzer entsprechende Rechte."),
                    ReasonPhrase = "Für das Hinzufügen von Spulen zu einem Projekt benötigt der Benutzer entsprechende Rechte.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0]
                };
                throw new HttpResponseException(responseMsg2);
            }
        }

        /// <summary>
        /// A stored message cannot be changed; every PATCH answers 403.
        /// </summary>
        protected override Task<ProjektSpuleAddMessage> UpdateAsync(string id, System.Web.Http.OData.Delta<ProjektSpuleAddMessage> patch)
        {
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Aktualisieren von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Aktualisieren von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);
        }
        /// <summary>
        /// Every client delete answers 403, so a stored message is removed only by InsertAsync's
        /// own failure handling.
        /// </summary>
        protected override Task DeleteAsync(string id)
        {
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Löschen von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Löschen von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);
        }

        /// <summary>
        /// db is released only when disposing is true; the call then passes on to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
