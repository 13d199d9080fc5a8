/*
 * Turns the table controller base into a read-only one: insert, update and delete each throw an
 * HttpResponseException with 403 Forbidden and a German message as body and reason phrase, so
 * reads through Query and Lookup stay the usable operations.
 */
using de.brasavik.common.mobile.service.data;
using Microsoft.Azure.Mobile.Server;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.OData;

namespace de.brasavik.common.mobile.service
{
  public abstract class ReadOnlyTableControllerBase<TData> : TableControllerBase<TData> where TData : SysPropsBase
  {
    protected override Task<TData> InsertAsync(TData item)
    {
      string message = "Das Einfügen weiterer Datensätze wird nicht unterstützt.";
      // The text has no CRLF, so reason[0] is all of it; splitting keeps any multi-line message
      // from placing a line break in the reason phrase, which HTTP does not allow.
      string[] reason = message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      throw new HttpResponseException(
        new HttpResponseMessage(HttpStatusCode.Forbidden)
        {
          Content = new StringContent(message),
          ReasonPhrase = reason[0]
        });
    }

    /// <summary>
    /// TableControllerBase.Patch calls this only after its lookup finds the id, so PATCH of an
    /// unknown id answers 404 and of a known id 403.
    /// </summary>
    protected override Task<TData> UpdateAsync(string id, Delta<TData> patch)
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

    /// <summary>
    /// Delete forwards straight here, so every DELETE answers 403 whether or not the id exists.
    /// </summary>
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
