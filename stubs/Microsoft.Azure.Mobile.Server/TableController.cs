// Stand-in for TableController<T> of the Azure Mobile Apps server SDK (not served here): an
// ApiController answering in camelCase JSON whose reads and writes go through a domain manager;
// a SingleResult answers with its row, or 404 without one.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.OData;
using Microsoft.Azure.Mobile.Server.Tables;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Azure.Mobile.Server
{
  [TableControllerConfig, SingleResultFilter]
  public abstract class TableController<TData> : ApiController where TData : class, ITableData
  {
    protected TableController()
    {
    }

    protected TableController(IDomainManager<TData> domainManager)
    {
      DomainManager = domainManager;
    }

    protected IDomainManager<TData> DomainManager { get; set; }

    protected virtual IQueryable<TData> Query()
    {
      return DomainManager.Query();
    }

    protected virtual SingleResult<TData> Lookup(string id)
    {
      return DomainManager.Lookup(id);
    }

    /// <summary>
    /// A missing item is a 400.
    /// </summary>
    protected virtual Task<TData> InsertAsync(TData item)
    {
      if (item == null)
      {
        throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Der Datensatz fehlt."));
      }
      return DomainManager.InsertAsync(item);
    }

    protected virtual Task<TData> UpdateAsync(string id, Delta<TData> patch)
    {
      return DomainManager.UpdateAsync(id, patch);
    }

    protected virtual async Task DeleteAsync(string id)
    {
      if (!await DomainManager.DeleteAsync(id))
      {
        throw new HttpResponseException(Request.CreateNotFoundResponse());
      }
    }
  }

  /// <summary>
  /// Table controllers answer in JSON only, with camelCase property names.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  internal sealed class TableControllerConfigAttribute : Attribute, IControllerConfiguration
  {
    public void Initialize(HttpControllerSettings controllerSettings, HttpControllerDescriptor controllerDescriptor)
    {
      var json = new JsonMediaTypeFormatter();
      json.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
      controllerSettings.Formatters.Clear();
      controllerSettings.Formatters.Add(json);
    }
  }

  /// <summary>
  /// Turns a returned SingleResult into its one row, or into 404 when there is none.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  internal sealed class SingleResultFilterAttribute : ActionFilterAttribute
  {
    public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
    {
      HttpResponseMessage response = actionExecutedContext.Response;
      if (response?.Content is ObjectContent content && content.Value is SingleResult single)
      {
        object item = Enumerable.Cast<object>(single.Queryable).SingleOrDefault();
        actionExecutedContext.Response = item == null
          ? actionExecutedContext.Request.CreateNotFoundResponse()
          : new HttpResponseMessage(response.StatusCode) { Content = new ObjectContent(single.Queryable.ElementType, item, content.Formatter, content.Headers.ContentType) };
      }
    }
  }
}
