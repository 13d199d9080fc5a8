/*
 * Produces RSA signatures over a fixed JSON form of four message types, using Newtonsoft.Json.
 * CreateKeysAsync makes a 2048-bit key pair, stores both halves Base64-encoded through
 * SecureStorageProvider and returns the public CSP blob. Each GetSignatureAsync overload later
 * reads the private blob back, serializes the message with the shared settings and signs the UTF-8
 * bytes with SHA-256. The settings drop six MessageBase properties, sort the rest and write dates
 * as de-DE strings. Signing therefore depends on a private key having been stored beforehand.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Security.Cryptography;
using de.brasavik.qualanor.aldaria.mobile.Models;

namespace de.brasavik.qualanor.aldaria.mobile
{
    public static class SigningKeyHelper
    {
        /// <summary>
        /// Used for every signature. Because SigningKey and the id, version, timestamp and deleted
        /// properties are left out, changing any of them does not change the bytes that get signed.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Converters = {new DateTimeOffsetConverter() ,
                          new DateTimeConverter(),
                          new DateTimeNullConverter()},
            ContractResolver = new IgnorePropertiesResolver(new[] {
                nameof(MessageBase.SigningKey),
                nameof(MessageBase.Id),
                nameof(MessageBase.Version),
                nameof(MessageBase.UpdatedAt),
                nameof(MessageBase.Deleted),
                nameof(MessageBase.CreatedAt)
            })
        };

        private class DateTimeOffsetConverter : JsonConverter<DateTimeOffset>
        {
            public override DateTimeOffset ReadJson(JsonReader reader, Type objectType, DateTimeOffset existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Converts to UTC before formatting, so one instant at different offsets gives one
            /// string: 14:45 at +01:00 and 13:45 at +00:00 both print as 13:45 with +00:00, using
            /// the de-DE general pattern with day.month.year.
            /// </summary>
            public override void WriteJson(JsonWriter writer, DateTimeOffset value, JsonSerializer serializer)
            {
                writer.WriteValue(value.ToUniversalTime().ToString(new System.Globalization.CultureInfo("de-DE")));
            }
        }

        private class DateTimeConverter : JsonConverter<DateTime>
        {
            public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Unlike the DateTimeOffset converter, this does no UTC conversion and writes no Kind,
            /// so two values with the same clock reading but different Kind give the same text.
            /// </summary>
            public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
            {
                writer.WriteValue(value.ToString(new System.Globalization.CultureInfo("de-DE")));
            }
        }

        public class DateTimeNullConverter : JsonConverter<DateTime?>
        {
            public override DateTime? ReadJson(JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                throw new NotImplementedException();
            }

            public override void WriteJson(JsonWriter writer, DateTime? value, JsonSerializer serializer)
            {
                // A null value passes a null string to WriteValue, which writes JSON null. Any
                // other value prints in the same de-DE form as DateTime.
                writer.WriteValue(value?.ToString(new System.Globalization.CultureInfo("de-DE")));
            }
        }

        public static async Task<byte[]?> CreateKeysAsync()
        {
            // ExportCspBlob(true) includes the private parameters and false only the public ones.
            // Both are stored before the public blob is returned.
            using var rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048);
            var privateKey = rsaCryptoServiceProvider.ExportCspBlob(true);
            var publicKey = rsaCryptoServiceProvider.ExportCspBlob(false);
            var secureStorageProvider = new SecureStorageProvider();
            await secureStorageProvider.StoreKeysInSecureStorageAsync(Convert.ToBase64String(privateKey), Convert.ToBase64String(publicKey));
            return publicKey;
        }

        /// <summary>
        /// These overloads limit callers to four message types. All of them share one path, and
        /// Newtonsoft serializes by the message's runtime type, not by object.
        /// </summary>
        public static Task<byte[]?> GetSignatureAsync(FreimeldungMessage message) => GetObjectSignatureAsync(message);
        public static Task<byte[]?> GetSignatureAsync(MaterialverbrauchMessage message) => GetObjectSignatureAsync(message);
        public static Task<byte[]?> GetSignatureAsync(SpuleStandortMessage message) => GetObjectSignatureAsync(message);
        public static Task<byte[]?> GetSignatureAsync(LogoutMessage message) => GetObjectSignatureAsync(message);


        static async Task<byte[]?> GetObjectSignatureAsync(object message)
        {
            var secureStorageProvider = new SecureStorageProvider();
            // Expects the Base64 private blob that CreateKeysAsync stored. If the string is null
            // or not Base64, Convert throws here, outside the CryptographicException handler, so
            // the task faults instead of returning null.
            var privateKeyString = await secureStorageProvider.RetrievePrivateKeyFromSecureStorageAsync();
            var privateKey = Convert.FromBase64String(privateKeyString);
            var source = JsonConvert.SerializeObject(message, settings);
            var sourceBytes = System.Text.Encoding.UTF8.GetBytes(source);

            return HashAndSignBytes(sourceBytes, privateKey);
        }


        /// <summary>
        /// Returns a PKCS#1 v1.5 RSA signature of the SHA-256 hash, which is 256 bytes for a
        /// 2048-bit key. A blob that ImportCspBlob rejects, or one without private parameters,
        /// raises CryptographicException. That exception is logged to the console and turned into
        /// null.
        /// </summary>
        private static byte[]? HashAndSignBytes(byte[] dataToSign, byte[] key)
        {
            try
            {
                // Create a new instance of RSACryptoServiceProvider using the 
                // key from the CSP blob.  
                using var RSAalg = new RSACryptoServiceProvider();
                using var sha256 = SHA256.Create();

                RSAalg.ImportCspBlob(key);
                // Hash and sign the data.
                return RSAalg.SignData(dataToSign, sha256);
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);

                return null;
            }
        }

        /// <summary>
        /// Properties whose JSON name is in the set stay in the contract but are never written.
        /// Matching is case-sensitive and uses the JSON name, which is the C# name unless an
        /// attribute renames it.
        /// </summary>
        private class IgnorePropertiesResolver : DefaultContractResolver
        {
            private readonly HashSet<string> ignoreProps;
            public IgnorePropertiesResolver(IEnumerable<string> propNamesToIgnore)
            {
                ignoreProps = new HashSet<string>(propNamesToIgnore);
            }

            protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var prop = base.CreateProperty(member, memberSerialization);
                if (ignoreProps.Contains(prop.PropertyName))
                {
                    prop.ShouldSerialize = _ => false;
                }
                return prop;
            }

            /// <summary>
            /// Makes the output order independent of reflection order. Properties with an explicit
            /// Order come first, and unordered ones follow, because null counts as int.MaxValue.
            /// Ties are broken by name with the default string comparer, which is
            /// culture-sensitive.
            /// </summary>
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                return base.CreateProperties(type, memberSerialization)
                    .OrderBy(p => p.Order ?? int.MaxValue)
                    .ThenBy(p => p.PropertyName)
                    .ToList();
            }

        }


    }
}
