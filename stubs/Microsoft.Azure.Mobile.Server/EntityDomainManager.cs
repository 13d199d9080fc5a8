// Stand-in for EntityDomainManager<T> of the Azure Mobile Apps server SDK (not served here): table
// access through an EF6 DbContext, with soft delete.
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.OData;
using Microsoft.Azure.Mobile.Server.Tables;

namespace Microsoft.Azure.Mobile.Server
{
  public class EntityDomainManager<TData> : IDomainManager<TData> where TData : class, ITableData
  {
    private readonly DbContext _context;
    private readonly HttpRequestMessage _request;
    private readonly bool _enableSoftDelete;

    /// <summary>
    /// With soft delete on, a delete only marks the row Deleted, and queries leave such rows out
    /// unless the request asks for them with __includedeleted=true.
    /// </summary>
    public EntityDomainManager(DbContext context, HttpRequestMessage request, bool enableSoftDelete)
    {
      _context = context;
      _request = request;
      _enableSoftDelete = enableSoftDelete;
    }

    public IQueryable<TData> Query()
    {
      IQueryable<TData> query = _context.Set<TData>();
      bool includeDeleted = _request.GetQueryNameValuePairs()
        .Any(p => string.Equals(p.Key, "__includedeleted", StringComparison.OrdinalIgnoreCase) && string.Equals(p.Value, "true", StringComparison.OrdinalIgnoreCase));
      if (_enableSoftDelete && !includeDeleted)
      {
        query = query.Where(Equal(nameof(ITableData.Deleted), () => false));
      }
      return query;
    }

    public SingleResult<TData> Lookup(string id)
    {
      return SingleResult.Create(Query().Where(Equal(nameof(ITableData.Id), () => id)));
    }

    /// <summary>
    /// Returns the stored row, with the values the database generated.
    /// </summary>
    public async Task<TData> InsertAsync(TData data)
    {
      if (data.Id == null)
      {
        data.Id = Guid.NewGuid().ToString("N");
      }
      _context.Set<TData>().Add(data);
      await _context.SaveChangesAsync();
      return data;
    }

    public async Task<TData> UpdateAsync(string id, Delta<TData> patch)
    {
      TData current = await Lookup(id).Queryable.SingleOrDefaultAsync();
      if (current == null)
      {
        throw new HttpResponseException(_request.CreateNotFoundResponse());
      }
      patch.Patch(current);
      await _context.SaveChangesAsync();
      return current;
    }

    public async Task<bool> DeleteAsync(string id)
    {
      TData current = await Lookup(id).Queryable.SingleOrDefaultAsync();
      if (current == null)
      {
        return false;
      }
      if (_enableSoftDelete)
      {
        current.Deleted = true;
      }
      else
      {
        _context.Set<TData>().Remove(current);
      }
      await _context.SaveChangesAsync();
      return true;
    }

    /// <summary>
    /// x => x.Property == value on the entity's own property (EF cannot map interface members);
    /// the value stays a closure member, so EF sends it as a parameter.
    /// </summary>
    private static Expression<Func<TData, bool>> Equal<TValue>(string property, Expression<Func<TValue>> value)
    {
      ParameterExpression x = Expression.Parameter(typeof(TData), "x");
      return Expression.Lambda<Func<TData, bool>>(Expression.Equal(Expression.Property(x, typeof(TData).GetProperty(property)), value.Body), x);
    }
  }
}
