/*
 * Copies a Delta patch into a new one without the named properties, matched case-insensitively
 * under the current culture; the input patch is left unchanged, and unmatched changed properties
 * keep their values.
 */
using Microsoft.Azure.Mobile.Server.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.OData;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controllers
{
  public static class DeltaExtensions
  {
    public static Delta<TData> IgnoreFields<TData>(this Delta<TData> patch, IEnumerable<string> ignoreFields) where TData : class, ITableData
    {
      var filtered = new Delta<TData>();
      foreach (string name in patch.GetChangedPropertyNames())
      {
        if (ignoreFields.Contains(name, StringComparer.CurrentCultureIgnoreCase))
        {
          continue;
        }

        if (patch.TryGetPropertyValue(name, out object value))
        {
          filtered.TrySetPropertyValue(name, value);
        }
      }
      return filtered;
    }
  }
}
