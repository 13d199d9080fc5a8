/*
 * Accepts delete messages that remove a reel from a project, as insert-only records: reading,
 * updating and deleting answer 403 Forbidden. InsertAsync returns an already stored record for a
 * repeated Id. Otherwise it finds the project holding the reel by Spulennummer and
 * Bewegungsnummer, reads its customer number and checks the caller's rights for that customer in
 * the second database. Only then does it store the item and push it by Message_ID. DataContext and
 * DomainManager are set in Initialize.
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
using System.Linq;
using de.brasavik.common.mobile.service;
using System.Data.SqlTypes;
using de.brasavik.qualanor.renvizo.data.Models;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    [Authorize]
    public class ProjektSpuleDeleteMessageController : TableControllerBase<ProjektSpuleDeleteMessage>
    {
        DataContext db;
        public ProjektSpuleDeleteMessageController() : base()
        {
            db = new DataContext("ConnectionString");
        }

        /// <summary>
        /// base.Initialize comes first so that Request is available, and the soft-delete manager is
        /// then built on the fresh DataContext.
        /// </summary>
        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<ProjektSpuleDeleteMessage>(DataContext, Request, enableSoftDelete: true);
        }

        /// <summary>
        /// Any read is refused with 403. The reason phrase keeps the text before the first line
        /// break, which here is the whole sentence.
        /// </summary>
        protected override IQueryable<ProjektSpuleDeleteMessage> Query()
        {
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Abfragen von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Abfragen von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);
        }

        /// <summary>
        /// Lookup refuses as well; InsertAsync calls it so that a reused Id with a different
        /// Message_ID is answered with 403.
        /// </summary>
        protected override SingleResult<ProjektSpuleDeleteMessage> Lookup(string id)
        {
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Abfragen von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Abfragen von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);
        }

        /// <summary>
        /// Unlike the add path, the project is found through the reel and not through a project ID
        /// sent by the client. The caller's Guid also comes from parsing the claim directly rather
        /// than from a lookup.
        /// </summary>
        protected async override Task<ProjektSpuleDeleteMessage> InsertAsync(ProjektSpuleDeleteMessage item)
        {
            // A repeated Id returns the existing record before any rights check or push, which
            // makes resends idempotent. Only the same message (same Message_ID) gets it; any
            // other is refused like a lookup.
            if (DataContext.Set<ProjektSpuleDeleteMessage>().Any(i => i.Id == item.Id))
            {
                if (!DataContext.Set<ProjektSpuleDeleteMessage>().Any(i => i.Id == item.Id && i.Message_ID == item.Message_ID))
                {
                    return Lookup(item.Id).Queryable.Single();
                }
                return DataContext.Set<ProjektSpuleDeleteMessage>().Single(i => i.Id == item.Id);
            }
            var user_sid = ((ClaimsPrincipal)User).FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value;

            string kundennummer = null;
            // The project is the one whose reels contain this Spulennummer and Bewegungsnummer
            // pair. If no project matches, the customer number is null; two or more matches make
            // SingleOrDefault throw.
            using (var webDb = new de.brasavik.qualanor.renvizo.data.DataContext("ConnectionString", user_sid))
            {
                kundennummer = webDb.Projekt.SingleOrDefault(
                  x => x.ProjektSpulen.Any(y => y.Spulennummer == item.Spulennummer && y.Bewegungsnummer == item.Bewegungsnummer)
                  )?.Kundennummer;
            }
            // Guid.Parse throws FormatException if the nameidentifier claim is not in a GUID
            // format, so such a caller never reaches the rights check.
            var user_sidGuid = Guid.Parse(user_sid);

            List<Guid> anwendungsrechte = null;
            using (var webDb = new de.brasavik.qualanor.renvizo.data.DataContext("ConnectionString", user_sid))
            {
                // Only the three relevant rights for this user and customer are fetched, each in
                // its own short-lived context like the project query.
                anwendungsrechte = webDb.UserCredits.Where(
               x => x.User_SID == user_sidGuid && (x.Anwendungsrecht_ID == RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus || x.Anwendungsrecht_ID == RenviZoAnwendungsrechte.Projektadministration || x.Anwendungsrecht_ID == RenviZoAnwendungsrechte.Projektverwaltung) && x.Kundennummer == kundennummer
               ).Select(x => x.Anwendungsrecht_ID).ToList();
            }
            // Example: Projektadministration plus SpulenstammdatenUndMietstatus passes, while
            // Projektverwaltung without SpulenstammdatenUndMietstatus ends in 401.
            if ((anwendungsrechte.Contains(RenviZoAnwendungsrechte.Projektadministration) || anwendungsrechte.Contains(RenviZoAnwendungsrechte.Projektverwaltung)) && anwendungsrechte.Contains(RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus))
            {
                try
                {
                    var returnValue = await base.InsertAsync(item);

                    // The push follows the successful insert, so the main database only loses
                    // reels whose removal was saved.
                    await this.PushProjektSpuleDeleteMessage(item.Message_ID);
                    return returnValue;
                }
                catch (Exception ex)
                {
                    // A message whose push failed is not kept, so that a resend pushes it again.
                    DataContext.Set<ProjektSpuleDeleteMessage>().Remove(item);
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
                    Content = new StringContent("Für das Löschen von Spulen aus einem Projekt benötigt der Benutzer entsprechende Rechte."),
                    ReasonPhrase = "Für das Löschen von Spulen aus einem Projekt benötigt der Benutzer entsprechende Rechte.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0]
                };
                throw new HttpResponseException(responseMsg2);
            }
        }

        /// <summary>
        /// A stored message cannot be changed; every PATCH answers 403.
        /// </summary>
        protected override Task<ProjektSpuleDeleteMessage> UpdateAsync(string id, System.Web.Http.OData.Delta<ProjektSpuleDeleteMessage> patch)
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
        /// failure handling.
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
    }
}
