// Stand-in for System.Web.Http.OData.Delta<T> of Web API OData v3 (not served here): the changed
// properties of an entity, as the service's Patch and DeltaExtensions use them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Web.Http.OData
{
  /// <summary>
  /// Property values set for an entity type; a JSON body binds to it with names matched ignoring case.
  /// </summary>
  [JsonConverter(typeof(DeltaJsonConverter))]
  public class Delta<TEntityType> : IDelta where TEntityType : class
  {
    private readonly Dictionary<string, object> _changed = new Dictionary<string, object>();

    public IEnumerable<string> GetChangedPropertyNames()
    {
      return _changed.Keys.ToList();
    }

    public bool TryGetPropertyValue(string name, out object value)
    {
      return _changed.TryGetValue(name, out value);
    }

    public bool TrySetPropertyValue(string name, object value)
    {
      PropertyInfo property = typeof(TEntityType).GetProperty(name);
      if (property == null || !property.CanWrite)
      {
        return false;
      }
      if (value == null ? property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null : !property.PropertyType.IsInstanceOfType(value))
      {
        return false;
      }
      _changed[property.Name] = value;
      return true;
    }

    /// <summary>
    /// Writes the changed values into the given entity.
    /// </summary>
    public void Patch(TEntityType original)
    {
      foreach (var change in _changed)
      {
        typeof(TEntityType).GetProperty(change.Key).SetValue(original, change.Value);
      }
    }

    Type IDelta.EntityType => typeof(TEntityType);
  }

  internal interface IDelta
  {
    Type EntityType { get; }

    bool TrySetPropertyValue(string name, object value);
  }

  internal class DeltaJsonConverter : JsonConverter
  {
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => typeof(IDelta).IsAssignableFrom(objectType);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      if (reader.TokenType == JsonToken.Null)
      {
        return null;
      }
      var delta = (IDelta)Activator.CreateInstance(objectType);
      foreach (JProperty item in JObject.Load(reader).Properties())
      {
        PropertyInfo property = delta.EntityType.GetProperty(item.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        if (property != null && property.CanWrite)
        {
          delta.TrySetPropertyValue(property.Name, item.Value.ToObject(property.PropertyType, serializer));
        }
      }
      return delta;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
  }
}
