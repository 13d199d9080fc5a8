/*
 * Serves MaterialverbrauchMessage records to signed-in users, and each read is limited to the
 * caller's own rows. An insert follows the same order as the Freimeldung controller: expire keys,
 * verify the signature, and treat a known Id as a duplicate. A message dated within 31 days then
 * also needs the user's right for the customer number. That number is found by looking up the reel
 * delivery in a second data context. Messages older than 31 days are echoed back unstored, before
 * any rights check. Updates and deletes always return 403.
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
    public class MaterialverbrauchMessageController : TableControllerBase<MaterialverbrauchMessage>
    {
        DataContext db;

        public MaterialverbrauchMessageController()
        {
            db = new DataContext("ConnectionString");
        }

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);

            DataContext = new DataContext("ConnectionString");
            DomainManager = new EntityDomainManager<MaterialverbrauchMessage>(DataContext, Request, enableSoftDelete: true);
        }

        // GET tables/MaterialverbrauchMessage
        protected override IQueryable<MaterialverbrauchMessage> Query()
        {
            var query = base.Query();
            var user_sid = UserHelper.GetUserID(this.User);

            // Filtering is composed into the database query, so other users' messages never leave
            // the server.
            query = query.Where(x => x.User_SID == user_sid);
            return query;
        }

        // GET tables/MaterialverbrauchMessage/48D68C86-6EA6-4C25-AA33-223FC9A27959
        protected override SingleResult<MaterialverbrauchMessage> Lookup(string id)
        {
            var query = base.Lookup(id);
            var user_sid = UserHelper.GetUserID(this.User);
            // A missing id leaves this null, so it is refused with 401 just like a foreign record.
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

        protected async override Task<MaterialverbrauchMessage> InsertAsync(MaterialverbrauchMessage item)
        {
            // Es dürfen maximal 31 Tage alte Geräteschlüssel verwendet werden
            var oldestDate = DateTimeOffset.Now.Subtract(new TimeSpan(31, 0, 0, 0));

            // Nur Public Keys heranziehen die noch nicht abgelaufen sind
            var publicKeys = DataContext.Set<UserPublicKey>().Where(x => x.User_SID == item.User_SID && ((x.LogoutDatum.HasValue) ? x.LogoutDatum.Value > oldestDate : true)).Select(y => y.Key).ToList();
            // The conditional is the exact complement of the previous one. A key without
            // LogoutDatum is always usable and never deleted, and a key logged out 31 or more days
            // ago is deleted.
            var noLongerValidPublicKeys = DataContext.Set<UserPublicKey>().Where(x => x.User_SID == item.User_SID && ((x.LogoutDatum.HasValue) ? x.LogoutDatum.Value <= oldestDate : false));

            // Ungültige Geräteschlüssel löschen
            DataContext.Set<UserPublicKey>().RemoveRange(noLongerValidPublicKeys);
            // Saved at once, so the expired keys are gone even if the request is rejected later.
            DataContext.SaveChanges();

            // Datensatz mit einer der möglichen Schlüssel authentifizieren
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings();
            serializerSettings.Converters.Add(new DateTimeOffsetConverter());
            serializerSettings.Converters.Add(new DateTimeConverter());
            // Unlike the Freimeldung controller, no DateTimeNullConverter is registered, so
            // nullable dates serialize with default settings in the signed text.
            serializerSettings.ContractResolver = new IgnorePropertiesResolver(new[] { "SigningKey", "Id", "Version", "UpdatedAt", "Deleted", "CreatedAt" });

            var message = Newtonsoft.Json.JsonConvert.SerializeObject(item, serializerSettings);
            var bytesMessage = System.Text.Encoding.UTF8.GetBytes(message);
            // A malformed or null SigningKey throws here, before the signature is checked.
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
            if (DataContext.Set<MaterialverbrauchMessage>().Any(i => i.Id == item.Id))
            {
                // Lookup applies the owner check, so a resent Id of another user yields 401.
                return Lookup(item.Id).Queryable.Single();
            }

            // Nachricht nur verarbeiten wenn Nachrichten-Datum nicht älter als 1 Monat
            if (DateTimeOffset.Now.Subtract(item.Datum).CompareTo(new TimeSpan(31, 0, 0, 0)) < 0)
            {
                string kundennummer = null;

                // Spulenstammdaten befragen um Kundennummer zu erhalten
                using (de.brasavik.qualanor.renvizo.data.DataContext context = new de.brasavik.qualanor.renvizo.data.DataContext("ConnectionString", item.User_SID.ToString()))
                {
                    // SingleOrDefault throws if more than one delivery matches this reel and
                    // movement number. If none matches, kundennummer stays null.
                    kundennummer = context.Spulenlieferung.SingleOrDefault(x => x.Spulennummer == item.Spulennummer && x.Bewegungsnummer == item.Bewegungsnummer)?.KundennummerKunde;
                }

                // Nur dann neue Materialverbrauchsinformation in Datenbank anlegen wenn User für diese Kundennummer die Rechte hat
                if (DataContext.Set<UserCredits>().Any(x => x.User_SID == item.User_SID && x.Anwendungsrecht_ID == RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus && x.Kundennummer == kundennummer))
                {
                    MaterialverbrauchMessage returnValue;
                    try
                    {
                        returnValue = await base.InsertAsync(item);
                        // A push failure lands in the catch, which removes the just-inserted row
                        // so a retry is not treated as a duplicate.
                        await DataTransferExtension.PushMaterialverbrauchMessage(this, item.Message_ID);
                    }
                    catch (Exception ex)
                    {
                        // Nicht übertragene Nachricht nicht behalten, damit eine Wiederholung sie erneut überträgt
                        DataContext.Set<MaterialverbrauchMessage>().Remove(item);
                        DataContext.SaveChanges();
                        returnValue = item;
                        // Rethrows after cleanup, so the client learns the transfer failed.
                        throw ex;
                    }
                    return returnValue;
                }
                else
                {
                    var message2 = "Für das Buchen von Materialverbrauch benötigt der Benutzer entsprechende Rechte.";
                    HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.Unauthorized)
                    {
                        Content = new StringContent(message2),
                        ReasonPhrase = message2.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).First(),
                    };
                    // Rejected with 401 and the reason text, and nothing is inserted or pushed.
                    throw new HttpResponseException(response);
                }
            }
            else
            {
                return item;
            }
        }

        /// <summary>
        /// Every update is rejected with 403 Forbidden.
        /// </summary>
        protected override Task<MaterialverbrauchMessage> UpdateAsync(string id, Delta<MaterialverbrauchMessage> patch)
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
        /// Every delete is rejected with 403 Forbidden.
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
