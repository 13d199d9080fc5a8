// Stand-in for CommunityToolkit.Datasync.Client (not served here) with only the members the app calls:
// the camelCase JSON the service's table controllers read and write.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CommunityToolkit.Datasync.Client.Offline
{
    internal static class DatasyncJson
    {
        public static readonly NamingStrategy Naming = new CamelCaseNamingStrategy();

        /// <summary>
        /// Dates stay text until a typed property reads them, so offsets survive.
        /// </summary>
        public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = Naming },
            DateParseHandling = DateParseHandling.None
        });

        public static string Serialize(object entity)
        {
            var writer = new StringWriter();
            Serializer.Serialize(writer, entity);
            return writer.ToString();
        }

        public static JArray ParseArray(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JArray.Load(reader);
        }

        public static JObject ParseObject(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JObject.Load(reader);
        }

        public static void Populate(JObject row, object entity)
        {
            using var reader = row.CreateReader();
            Serializer.Populate(reader, entity);
        }
    }
}
