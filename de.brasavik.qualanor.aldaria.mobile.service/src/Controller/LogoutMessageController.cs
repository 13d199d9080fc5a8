/*
 * Accepts signed logout messages from authenticated users and filters reads to rows of the
 * caller's user ID. An insert first deletes the sender's public keys logged out more than 31 days
 * ago and verifies the signature against the keys that remain. It then stores the message and
 * pushes it, unless it is a resend or dated 31 or more days back. Update and delete answer 403.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Threading.Tasks;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Microsoft.Azure.Mobile.Server;
using Microsoft.Azure.Mobile.Server.Config;
using System.Web.Http.Controllers;
using de.brasavik.qualanor.aldaria.mobile.service.Helper;
using de.brasavik.common.mobile.service;
using de.brasavik.common.mobile.service.helper;
using Newtonsoft.Json;
using System.Text;
using de.brasavik.qualanor.aldaria.mobile.service.Controller.Extensions;
using Newtonsoft.Json.Serialization;
using System.Web.Http.OData;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
  [Authorize]
  public class LogoutMessageController : TableControllerBase<LogoutMessage>
  {
    /// <summary>
    /// Built in the constructor and never read.
    /// </summary>
    private DataContext db;

    public LogoutMessageController()
    {
      this.db = new DataContext("ConnectionString");
    }

    protected override void Initialize(HttpControllerContext controllerContext)
    {
      base.Initialize(controllerContext);

      DataContext = new DataContext("ConnectionString");
      DomainManager = new EntityDomainManager<LogoutMessage>(this.DataContext, Request, enableSoftDelete: true);
    }

    protected override System.Linq.IQueryable<LogoutMessage> Query()
    {
      var query = base.Query();

      var user_sid = UserHelper.GetUserID(this.User);
      // GetAll and OData queries see just the rows whose User_SID equals the caller ID from
      // UserHelper.
      query = query.Where(x => x.User_SID == user_sid);

      return query;
    }

    protected override SingleResult<LogoutMessage> Lookup(string id)
    {
      var lu = base.Lookup(id);

      Guid? user_sid = UserHelper.GetUserID(this.User);
      // An unknown id gives null here, which matches only a null caller ID; any mismatch ends in
      // 401.
      Guid? messages_user_sid = lu.Queryable.SingleOrDefault()?.User_SID;
      if (user_sid == messages_user_sid)
      {
        return lu;
      }

      throw new HttpResponseException(this.Request.CreateUnauthorizedResponse());
    }

    protected override async Task<LogoutMessage> InsertAsync(LogoutMessage item)
    {
      var today = DateTimeOffset.Now;
      // Keys stay valid if never logged out or logged out within 31 days; e.g. a key logged out 35
      // days ago is left out of publicKeys and deleted below.
      var oldestDate = today.Subtract(TimeSpan.FromDays(31));

      // ToList runs the query now, so the key list is fixed before the removal below.
      var publicKeys = this.DataContext.Set<UserPublicKey>()
        .Where(x => x.User_SID == item.User_SID && ((x.LogoutDatum.HasValue) ? x.LogoutDatum.Value > oldestDate : true))
        .Select(y => y.Key).ToList();

      var delitems =
        this.DataContext.Set<UserPublicKey>()
        .Where(x => x.User_SID == item.User_SID && ((x.LogoutDatum.HasValue) ? x.LogoutDatum.Value <= oldestDate : false));

      // Removal is saved before the signature check, so expired keys are purged even when the
      // request is then rejected.
      this.DataContext.Set<UserPublicKey>().RemoveRange(delitems);
      this.DataContext.SaveChanges();


      // SigningKey carries the Base64 signature; malformed Base64 throws FormatException here.
      var signedHash = Convert.FromBase64String(item.SigningKey);
      // The signature covers the item's JSON without SigningKey and the system properties, using the custom date
      // converters. Any change to this serialization breaks every client signature.
      var message = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(item, new JsonSerializerSettings()
      {
        Converters = { new DateTimeOffsetConverter(), new DateTimeConverter()},
        ContractResolver = new IgnorePropertiesResolver(new[] { "SigningKey", "Id", "Version", "UpdatedAt", "Deleted", "CreatedAt" })
      }));

      if (!SigningKeyHelper.VerifySignedHash(message, signedHash, publicKeys))
      {
        string message1 = "Annahme der Daten verweigert.";
        // The message has no CRLF, so reason[0] is the whole text; the split keeps a line break
        // out of the reason phrase.
        string[] reason = message1.Split(new string[1]
        {
          "\r\n"
        }, StringSplitOptions.RemoveEmptyEntries);
        throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
        {
          Content = new StringContent(message1),
          ReasonPhrase = reason[0]
        });
      }

      // A resend of an Id that already exists returns the stored row, without pushing again, to
      // the caller that Lookup lets read it; anyone else is refused as there.
      if (this.DataContext.Set<LogoutMessage>().Any(i => i.Id == item.Id))
      {
        return this.Lookup(item.Id).Queryable.Single();
      }

      // A Datum 30 days back is stored and pushed; 32 days back is returned unchanged without
      // storing or pushing.
      if (DateTime.Now.Subtract(item.Datum.LocalDateTime).CompareTo(TimeSpan.FromDays(31)) < 0)
      {
      
        LogoutMessage returnValue;
        try
        {
          // The push runs after the insert has saved the row, so a failing push still rethrows to
          // the client with the row already stored.
          returnValue = await base.InsertAsync(item);
          await this.PushLogoutMessage(item.Message_ID);
        }
        catch (Exception)
        {
          returnValue = item;

          throw;
        }

        return returnValue;
      }

      return item;
    }

    /// <summary>
    /// Stored logout messages cannot be changed; PATCH reaches this only after the id lookup, so a
    /// known id gets 403.
    /// </summary>
    protected override Task<LogoutMessage> UpdateAsync(string id, Delta<LogoutMessage> patch)
    {
      string message = "Das Aktualisieren von Datensätzen wird nicht unterstützt.";
      string[] reason = message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      throw new HttpResponseException(
        new HttpResponseMessage(HttpStatusCode.Forbidden)
        {
          Content = new StringContent(message),
          ReasonPhrase = reason[0]
        });
    }

    protected override Task DeleteAsync(string id)
    {
      string message = "Das Löschen von Datensätzen wird nicht unterstützt.";
      string[] reason = message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      throw new HttpResponseException(
        new HttpResponseMessage(HttpStatusCode.Forbidden)
        {
          Content = new StringContent(message),
          ReasonPhrase = reason[0]
        });
    }
  }
}
