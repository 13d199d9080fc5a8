// Stand-in for ITableData and IDomainManager<T> of the Azure Mobile Apps server SDK (not served
// here): the system properties of a table row and the data access behind a table controller.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.OData;

namespace Microsoft.Azure.Mobile.Server.Tables
{
  public interface ITableData
  {
    string Id { get; set; }

    byte[] Version { get; set; }

    DateTimeOffset? CreatedAt { get; set; }

    DateTimeOffset? UpdatedAt { get; set; }

    bool Deleted { get; set; }
  }

  public interface IDomainManager<TData> where TData : class, ITableData
  {
    IQueryable<TData> Query();

    SingleResult<TData> Lookup(string id);

    Task<TData> InsertAsync(TData data);

    Task<TData> UpdateAsync(string id, Delta<TData> patch);

    /// <summary>
    /// False when there is no row with this id.
    /// </summary>
    Task<bool> DeleteAsync(string id);
  }
}
