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
using System.Security.Cryptography;
using System.Text;
using de.brasavik.qualanor.aldaria.mobile.service.Helper;
using System.Net;
using System.Net.Http;
using System.Linq;
using de.brasavik.common.mobile.service;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    /// <summary>
    /// Signed reel-location reports can only be inserted; querying, lookup, update and delete are
    /// all answered with 403 Forbidden.
    /// </summary>
    [Authorize]
    public class SpuleStandortMessageController : TableControllerBase<SpuleStandortMessage>
    {
        DataContext db;
        public SpuleStandortMessageController() : base()
        {
            db = new DataContext("ConnectionString");
        }

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
            DataContext = new DataContext("ConnectionString");
            // Soft delete keeps removed rows and only marks them, so inserts by the base class go
            // through this manager on the per-request context.
            DomainManager = new EntityDomainManager<SpuleStandortMessage>(DataContext, Request, enableSoftDelete: true);
        }

        protected override IQueryable<SpuleStandortMessage> Query()
        {
            // Reading is refused outright, so the reports are write-only for clients and reach
            // the main database only through the push after insert.
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Abfragen von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Abfragen von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);
        }

        protected override SingleResult<SpuleStandortMessage> Lookup(string id)
        {
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Abfragen von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Abfragen von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);
        }

        protected async override Task<SpuleStandortMessage> InsertAsync(SpuleStandortMessage item)
        {
            //Find all uses keys
            DateTimeOffset oldestDate = DateTimeOffset.Now.Subtract(new TimeSpan(31, 0, 0, 0));
            // A key still counts if the user never logged out with it, or logged out less than 31
            // days ago. For example, a logout 30 days ago still verifies; one 31 days ago does
            // not.
            var keys = DataContext.Set<UserPublicKey>().Where(
                x => x.User_SID == item.User_SID && (x.LogoutDatum.HasValue ? x.LogoutDatum.Value > oldestDate : true)).Select(y => y.Key).ToList();

            // Keys whose logout is 31 days or more in the past are removed here, before
            // verification, so they can never verify a report again.
            var oldKeys = DataContext.Set<UserPublicKey>().Where(
                x => x.User_SID == item.User_SID && (x.LogoutDatum.HasValue ? x.LogoutDatum.Value <= oldestDate : false));
            DataContext.Set<UserPublicKey>().RemoveRange(oldKeys);
            DataContext.SaveChanges();

            // The signature covers the JSON of the item without SigningKey and the system properties, using the
            // same date converters. The client must serialise the item identically, since any
            // change to the property set or the date format breaks every signature.
            var message = JsonConvert.SerializeObject(item, new JsonSerializerSettings()
            {
                Converters = new List<JsonConverter>() { new DateTimeOffsetConverter(), new DateTimeConverter() },
                ContractResolver = new IgnorePropertiesResolver(new[] { "SigningKey", "Id", "Version", "UpdatedAt", "Deleted", "CreatedAt" })
            });


            // The signature is checked against every remaining key of the user, and a report that
            // matches none is rejected with 400.
            if (!SigningKeyHelper.VerifySignedHash(Encoding.UTF8.GetBytes(message), Convert.FromBase64String(item.SigningKey), keys))
            {
                var responseMsg2 = new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent("Annahme der Daten verweigert."),
                    ReasonPhrase = "Annahme der Daten verweigert.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
                };
                throw new HttpResponseException(responseMsg2);

            }
            // A resend with an Id that already exists returns the stored record unchanged, so
            // client retries neither duplicate the row nor push again. Only the same message
            // (same Message_ID) gets it; any other is refused like a lookup.
            if (DataContext.Set<SpuleStandortMessage>().Any(i => i.Id == item.Id))
            {
                if (!DataContext.Set<SpuleStandortMessage>().Any(i => i.Id == item.Id && i.Message_ID == item.Message_ID))
                {
                    return Lookup(item.Id).Queryable.Single();
                }
                return DataContext.Set<SpuleStandortMessage>().Single(i => i.Id == item.Id);
            }

            try
            {
                // A report is stored only if its Datum is less than 31 days old and at most 24
                // hours in the future. Outside that window the item is echoed back without being
                // stored or pushed.
                if (DateTimeOffset.Now.Subtract(item.Datum).CompareTo(new TimeSpan(31, 0, 0, 0)) < 0)
                {
                    if (item.Datum.Subtract(DateTimeOffset.Now).CompareTo(new TimeSpan(24, 0, 0)) <= 0)
                    {
                        var returnValue = await base.InsertAsync(item);

                        // The push is sent only after the insert succeeded, so the main database
                        // never gets a message that was not saved.
                        await this.PushSpuleStandortMessage(item.Message_ID);
                        return returnValue;
                    }
                    else
                        return item;
                }
                else
                    return item;

            }
            catch (Exception ex)
            {
                // A message whose push failed is not kept, so that a resend pushes it again.
                DataContext.Set<SpuleStandortMessage>().Remove(item);
                DataContext.SaveChanges();
                throw ex;
            }
        }

        protected override Task<SpuleStandortMessage> UpdateAsync(string id, System.Web.Http.OData.Delta<SpuleStandortMessage> patch)
        {
            var responseMsg = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("Das Aktualisieren von Datensätzen wird nicht unterstützt."),
                ReasonPhrase = "Das Aktualisieren von Datensätzen wird nicht unterstützt.".Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0],
            };
            throw new HttpResponseException(responseMsg);

        }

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
