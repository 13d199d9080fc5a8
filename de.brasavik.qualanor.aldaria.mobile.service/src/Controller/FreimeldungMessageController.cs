/*
 * Serves FreimeldungMessage records to signed-in users through the mobile table API, and each read
 * is limited to rows whose User_SID matches the caller. An insert must first pass a signature
 * check against the user's device public keys. A repeated Id returns the stored row. A message
 * dated within 31 days is stored and then pushed on, and anything older is echoed back without
 * being stored. Updates and deletes are always refused with 403. Initialize sets the DataContext
 * and DomainManager that every other method reaches, either directly or through the base class.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.OData;
using Microsoft.Azure.Mobile.Server;
using Newtonsoft.Json;

using de.brasavik.common.mobile.service;
using de.brasavik.common.mobile.service.helper;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using de.brasavik.qualanor.aldaria.mobile.service.Controller.Extensions;
using de.brasavik.qualanor.aldaria.mobile.service.Helper;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    [Authorize]
    public class FreimeldungMessageController : TableControllerBase<FreimeldungMessage>
    {
        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);

            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<FreimeldungMessage>(DataContext, Request, enableSoftDelete: true);
        }

        // GET tables/FreimeldungMessage
        protected override IQueryable<FreimeldungMessage> Query()
        {
            var query = base.Query();
            var user_sid = UserHelper.GetUserID(this.User);

            // The filter is added to the base queryable, so it runs in the database and other
            // users' rows never reach OData paging or counting.
            query = query.Where(x => x.User_SID == user_sid);
            return query;
        }

        // GET tables/FreimeldungMessage/48D68C86-6EA6-4C25-AA33-223FC9A27959
        protected override SingleResult<FreimeldungMessage> Lookup(string id)
        {
            var query = base.Lookup(id);
            var user_sid = UserHelper.GetUserID(this.User);
            // Runs the lookup once. A missing id yields null here, so an unknown id gets the same
            // 401 as another user's record.
            var messages_user_sid = query.Queryable.SingleOrDefault()?.User_SID;

            if (user_sid == messages_user_sid)
            {
                return query;
            }
            else
            {
                throw new HttpResponseException(this.Request.CreateUnauthorizedResponse());
            }
        }

        /// <summary>
        /// Steps run in a fixed order: expire old keys, verify the signature, check for a duplicate
        /// Id, check the date, then insert and push. A duplicate therefore still needs a valid
        /// signature.
        /// </summary>
        protected async override Task<FreimeldungMessage> InsertAsync(FreimeldungMessage item)
        {
            // Es dürfen maximal 31 Tage alte Geräteschlüssel verwendet werden
            var oldestDate = DateTimeOffset.Now.Subtract(new TimeSpan(31, 0, 0, 0));

            // Nur Public Keys heranziehen die noch nicht abgelaufen sind
            var publicKeys = DataContext.Set<UserPublicKey>().Where(x => x.User_SID == item.User_SID && (!x.LogoutDatum.HasValue || (x.LogoutDatum.HasValue && x.LogoutDatum.Value > oldestDate))).Select(y => y.Key).ToList();
            // This is the exact complement of the previous filter for the same user, so each key
            // is either usable or deleted. For example, a key logged out 30 days ago is still
            // usable, and one logged out 31 or more days ago is removed.
            var noLongerValidPublicKeys = DataContext.Set<UserPublicKey>().Where(x => x.User_SID == item.User_SID && (x.LogoutDatum.HasValue && x.LogoutDatum.Value <= oldestDate));

            // Ungültige Geräteschlüssel löschen
            DataContext.Set<UserPublicKey>().RemoveRange(noLongerValidPublicKeys);
            // The expired keys are deleted right away, even if the signature check below then
            // fails.
            DataContext.SaveChanges();

            // Datensatz mit einer der möglichen Schlüssel authentifizieren
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings();
            serializerSettings.Converters.Add(new DateTimeOffsetConverter());
            serializerSettings.Converters.Add(new DateTimeConverter());
            serializerSettings.Converters.Add(new DateTimeNullConverter());
            // The signed text is the item's JSON without SigningKey and the server-managed fields.
            // Any change to model properties, their order or these converters changes the bytes
            // that are checked.
            serializerSettings.ContractResolver = new IgnorePropertiesResolver(new[] { "SigningKey", "Id", "Version", "UpdatedAt", "Deleted", "CreatedAt" });

            var message = Newtonsoft.Json.JsonConvert.SerializeObject(item, serializerSettings);
            var bytesMessage = System.Text.Encoding.UTF8.GetBytes(message);
            // Convert.FromBase64String throws on a malformed SigningKey, and on null, before any
            // verification takes place.
            var bytesSignedHash = Convert.FromBase64String(item.SigningKey);

            if (!SigningKeyHelper.VerifySignedHash(bytesMessage, bytesSignedHash, publicKeys))
            {
                var message1 = "Annahme der Daten verweigert.";
                HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(message1),
                    ReasonPhrase = message1.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).First(),
                };
                throw new HttpResponseException(response);
            }

            // Nachricht nur verarbeiten wenn noch nicht vorhanden
            // Eine vorhandene Nachricht wie bei Lookup nur dem eigenen Benutzer zurückgeben
            if (DataContext.Set<FreimeldungMessage>().Any(i => i.Id == item.Id))
            {
                // Goes through Lookup, so a resent Id that belongs to another user is answered
                // with 401 instead of the row.
                return Lookup(item.Id).Queryable.Single();
            }

            // Nachricht nur verarbeiten wenn Nachrichten-Datum nicht älter als 1 Monat
            if (DateTime.Now.Subtract(item.Freimeldedatum).CompareTo(new TimeSpan(31, 0, 0, 0)) < 0)
            {
                FreimeldungMessage returnValue;
                try
                {
                    returnValue = await base.InsertAsync(item);
                    // The push comes after the insert, so a push failure reaches the catch, which
                    // removes the row again.
                    await DataTransferExtension.PushFreimeldungMessage(this, item.Message_ID);
                }
                catch (Exception ex)
                {
                    // Nicht übertragene Nachricht nicht behalten, damit eine Wiederholung sie erneut überträgt
                    DataContext.Set<FreimeldungMessage>().Remove(item);
                    DataContext.SaveChanges();
                    returnValue = item;
                    // Rethrows after the cleanup, so the client sees the failure and its retry is
                    // not caught by the duplicate check.
                    throw ex;
                }
                return returnValue;
            }
            else
            {
                return item;
            }
        }

        /// <summary>
        /// Every update request, whatever its id or patch, is rejected with 403 Forbidden.
        /// </summary>
        protected override Task<FreimeldungMessage> UpdateAsync(string id, Delta<FreimeldungMessage> patch)
        {
            // Das Aktualisieren von Datensätzen wird nicht unterstützt
            var message = "Das Aktualisieren von Datensätzen wird nicht unterstützt.";
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent(message),
                ReasonPhrase = message.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).First(),
            };
            throw new HttpResponseException(response);
        }

        /// <summary>
        /// Every delete request is rejected with 403, so soft delete is never reached through this
        /// controller.
        /// </summary>
        protected override Task DeleteAsync(string id)
        {
            // Das Löschen von Datensätzen wird nicht unterstützt
            var message = "Das Löschen von Datensätzen wird nicht unterstützt.";
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent(message),
                ReasonPhrase = message.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).First(),
            };
            throw new HttpResponseException(response);
        }

    }


}
