// Stand-in for System.Web.Http.OData.EnableQueryAttribute of Web API OData v3 (not served here):
// applies $filter, $orderby, $skip and $top to the IQueryable an action returns.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;
using System.Web.Http.OData.Query;

namespace System.Web.Http.OData
{
  /// <summary>
  /// Applies the request's query options to the returned IQueryable, so the database runs them.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public class EnableQueryAttribute : ActionFilterAttribute
  {
    /// <summary>
    /// Largest $top a client may ask for; 0 means no limit.
    /// </summary>
    public int MaxTop { get; set; }

    public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
    {
      HttpResponseMessage response = actionExecutedContext.Response;
      if (response == null || !response.IsSuccessStatusCode || !(response.Content is ObjectContent content) || !(content.Value is IQueryable query))
      {
        return;
      }
      try
      {
        content.Value = QueryOptions.Apply(query, actionExecutedContext.Request.GetQueryNameValuePairs(), MaxTop);
      }
      catch (ODataQueryException e)
      {
        actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, e.Message);
      }
    }
  }
}
