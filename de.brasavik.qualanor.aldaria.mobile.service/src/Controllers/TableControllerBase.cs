/*
 * Provides the shared table controller: Initialize creates a DataContext on the ConnectionString
 * database and a soft-deleting EntityDomainManager, and the public actions GetAll, Get, Patch,
 * Post and Delete forward to the overridable Query, Lookup, UpdateAsync, InsertAsync and
 * DeleteAsync. When Settings.Default.ApiTestDelaySeconds is positive, each action except Delete
 * first blocks the request thread that many seconds; Post can pay it twice because InsertAsync
 * sleeps again. The context is disposed with the controller.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.OData;
using System.Web.Http.OData.Query;
using Microsoft.Azure.Mobile.Server;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.Properties;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.common.mobile.service
{
  public class TableControllerBase<TData> : TableController<TData> where TData : class, Microsoft.Azure.Mobile.Server.Tables.ITableData
  {
    /// <summary>
    /// Shared with the domain manager, so subclasses can query other sets in the same context, as
    /// LogoutMessageController does with UserPublicKey.
    /// </summary>
    public DbContext DataContext { get; protected set; }

    protected TableControllerBase(): base()
    {
    }

    protected TableControllerBase(Microsoft.Azure.Mobile.Server.Tables.IDomainManager<TData> domainManager): base(domainManager)
    {
    }

    protected override void Initialize(HttpControllerContext controllerContext)
    {
      base.Initialize(controllerContext);

      DataContext = new DataContext("ConnectionString");
      DomainManager = new EntityDomainManager<TData>(DataContext, Request, enableSoftDelete: true);
    }


    /// <summary>
    /// A client $top above 5000 fails query validation instead of being trimmed.
    /// </summary>
    [EnableQuery(MaxTop = 5000)]
    public IQueryable<TData> GetAll()
    {
      if (Settings.Default.ApiTestDelaySeconds > 0)
      {
        Thread.Sleep(TimeSpan.FromSeconds(Settings.Default.ApiTestDelaySeconds));
      }
      return Query();
    }

    public SingleResult<TData> Get(string id)
    {
      if (Settings.Default.ApiTestDelaySeconds > 0)
      {
        Thread.Sleep(TimeSpan.FromSeconds(Settings.Default.ApiTestDelaySeconds));
      }
      return Lookup(id);
    }

    public Task<TData> Patch(string id, Delta<TData> patch)
    {
      if (Settings.Default.ApiTestDelaySeconds > 0)
      {
        Thread.Sleep(TimeSpan.FromSeconds(Settings.Default.ApiTestDelaySeconds));
      }

      // Security check
      var existing = DomainManager.Lookup(id).Queryable.SingleOrDefault();
      if (existing == null)
      {
        // not found
        throw new HttpResponseException(this.Request.CreateNotFoundResponse());
      }

      // Writing the stored Id into the patch keeps UpdateAsync aimed at the found row even if the
      // body carried a different Id.
      id = existing.Id;
      patch.TrySetPropertyValue("Id", id);

      return UpdateAsync(id, patch);
    }

    public async Task<IHttpActionResult> Post(TData item)
    {
      if (Settings.Default.ApiTestDelaySeconds > 0)
      {
        Thread.Sleep(TimeSpan.FromSeconds(Settings.Default.ApiTestDelaySeconds));
      }

      TData current = await this.InsertAsync(item);
      // Answers 201 with a location from the "Tables" route and the id of the row InsertAsync
      // returned.
      return CreatedAtRoute("Tables", new { id = current.Id }, current);
    }

    public Task Delete(string id)
    {
      return DeleteAsync(id);
    }

    protected override Task<TData> InsertAsync(TData item)
    {
      if (Settings.Default.ApiTestDelaySeconds > 0)
      {
        Thread.Sleep(TimeSpan.FromSeconds(Settings.Default.ApiTestDelaySeconds));
      }

      return base.InsertAsync(item);
    }

    /// <summary>
    /// Only the context held in DataContext is disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && DataContext != null)
      {
        DataContext.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
