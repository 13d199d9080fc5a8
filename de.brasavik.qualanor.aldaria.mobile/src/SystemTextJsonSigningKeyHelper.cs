/*
 * Produces the same kind of RSA signature as SigningKeyHelper, but builds the signed JSON with
 * System.Text.Json. CreateKeysAsync generates a 2048-bit pair and stores both Base64 blobs through
 * SecureStorageProvider. Each GetSignatureAsync overload reads the private blob back, serializes
 * the message with the shared options and signs its UTF-8 bytes with SHA-256. The options hide six
 * MessageBase properties, fix the property order by ordinal name and format dates with the de-DE
 * culture. A signature covers the exact bytes, so any change to these options changes the input of
 * every signature.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;
using de.brasavik.qualanor.aldaria.mobile.Models;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace de.brasavik.qualanor.aldaria.mobile
{
    public static class SystemTextJsonSigningKeyHelper
    {
        static readonly JsonSerializerOptions settings = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.All),
            Converters = {new DateTimeOffsetConverter() ,
                          new DateTimeConverter(),
                          new DateTimeNullConverter()},
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        // Runs for every type the serializer meets. Each property gets a
                        // ShouldSerialize that hides it when its JSON name is one of these six.
                        // Matching is case-sensitive, so a property renamed by an attribute is
                        // matched by its new name.
                        string[] ignoreProperties = new[]
                        {
                            nameof(MessageBase.SigningKey),
                            nameof(MessageBase.Id),
                            nameof(MessageBase.Version),
                            nameof(MessageBase.CreatedAt),
                            nameof(MessageBase.UpdatedAt),
                            nameof(MessageBase.Deleted)
                        };

                        Array.ForEach(info.Properties.ToArray(), prop =>
                        {
                            prop.ShouldSerialize = (c, p) => !ignoreProperties.Contains(prop.Name);
                        });
                    }, typeInfo => 
                    {
                        // Modifiers run in list order, so this one runs after the filter, and
                        // hidden properties are sorted along with the rest. Only object contracts
                        // have properties to order, so every other kind returns early.
                        if (typeInfo.Kind != JsonTypeInfoKind.Object) return;
                        // Ordinal sorting compares UTF-16 code units, so uppercase sorts before
                        // lowercase: Zeit, Anzahl and auftrag come out as Anzahl, Zeit, auftrag on
                        // any device culture.
                        var sortedProperties = typeInfo.Properties
                            .OrderBy(p => p.Name, StringComparer.Ordinal)
                            .ToList();

                        // Each property is re-added with Order set to its sorted position (0, 1, 2
                        // and so on), so the sequence is carried by Order as well as by position
                        // in the list.
                        typeInfo.Properties.Clear();
                        for (int i = 0; i < sortedProperties.Count; i++)
                        {
                            sortedProperties[i].Order = i;
                            typeInfo.Properties.Add(sortedProperties[i]);
                        }
                    }
                }
            }
        };

        private class DateTimeOffsetConverter : System.Text.Json.Serialization.JsonConverter<DateTimeOffset>
        {
            public override DateTimeOffset Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                throw new NotImplementedException();
            }

            public override void Write(Utf8JsonWriter writer, DateTimeOffset dateTimeValue, JsonSerializerOptions options)
            {
                // After the UTC conversion the zzz part is always +00:00. The fixed de-DE culture keeps
                // the calendar and separators independent of the device culture.
                var convertedDate = dateTimeValue.ToUniversalTime().ToString(@"dd.MM.yyyy HH:mm:ss zzz", new System.Globalization.CultureInfo("de-DE"));
                writer.WriteStringValue(convertedDate);
            }
        }

        private class DateTimeConverter : System.Text.Json.Serialization.JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                throw new NotImplementedException();
            }

            public override void Write(Utf8JsonWriter writer, DateTime dateTimeValue, JsonSerializerOptions options)
            {
                // Uses the de-DE general pattern with no UTC conversion. Kind is not written, so
                // local and UTC values with the same clock reading serialize the same way.
                var convertedDate = dateTimeValue.ToString(new System.Globalization.CultureInfo("de-DE"));
                writer.WriteStringValue(convertedDate);
            }
        }

        public class DateTimeNullConverter : System.Text.Json.Serialization.JsonConverter<DateTime?>
        {
            public override DateTime? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                throw new NotImplementedException();
            }

            public override void Write(Utf8JsonWriter writer, DateTime? dateTimeValue, JsonSerializerOptions options)
            {

                // A null value gives a null string, which WriteStringValue writes as JSON null.
                var convertedDate = dateTimeValue?.ToString(new System.Globalization.CultureInfo("de-DE"));
                writer.WriteStringValue(convertedDate);
            }
        }

        public static async Task<byte[]?> CreateKeysAsync()
        {
            // ExportCspBlob(true) includes the private parameters and false only the public ones.
            // The private blob is kept in secure storage, and the caller receives the public blob,
            // which is all that verification needs.
            using var rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048);
            var privateKey = rsaCryptoServiceProvider.ExportCspBlob(true);
            var publicKey = rsaCryptoServiceProvider.ExportCspBlob(false);
            var secureStorageProvider = new SecureStorageProvider();
            await secureStorageProvider.StoreKeysInSecureStorageAsync(Convert.ToBase64String(privateKey), Convert.ToBase64String(publicKey));
            return publicKey;
        }

        /// <summary>
        /// These overloads restrict signing to four message types. System.Text.Json serializes a
        /// value typed as object by its runtime type, so each message's own properties are written.
        /// </summary>
        public static Task<byte[]?> GetSignatureAsync(FreimeldungMessage message) => GetObjectSignatureAsync(message);
        public static Task<byte[]?> GetSignatureAsync(MaterialverbrauchMessage message) => GetObjectSignatureAsync(message);
        public static Task<byte[]?> GetSignatureAsync(SpuleStandortMessage message) => GetObjectSignatureAsync(message);
        public static Task<byte[]?> GetSignatureAsync(LogoutMessage message) => GetObjectSignatureAsync(message);


        static async Task<byte[]?> GetObjectSignatureAsync(object message)
        {
            var secureStorageProvider = new SecureStorageProvider();
            // Needs a private blob that was stored earlier, as CreateKeysAsync does. A null or
            // non-Base64 string makes Convert throw here, outside the CryptographicException
            // handler, so the task faults instead of returning null.
            var privateKeyString = await secureStorageProvider.RetrievePrivateKeyFromSecureStorageAsync();
            var privateKey = Convert.FromBase64String(privateKeyString);
            var source = System.Text.Json.JsonSerializer.Serialize(message, settings);
            var sourceBytes = System.Text.Encoding.UTF8.GetBytes(source);

            return HashAndSignBytes(sourceBytes, privateKey);
        }


        /// <summary>
        /// SignData with a SHA-256 object produces a PKCS#1 v1.5 signature, 256 bytes long for a
        /// 2048-bit key. If the import or the signing fails, including with a blob that has no
        /// private parameters, the error is logged and the result is null.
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


    }
}
