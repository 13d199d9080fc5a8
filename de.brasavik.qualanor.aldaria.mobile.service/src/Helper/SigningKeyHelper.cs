using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace de.brasavik.qualanor.aldaria.mobile.service.Helper
{
    /// <summary>
    /// Checks the signatures the app makes with its SigningKeyHelper: SHA-256 with PKCS#1 v1.5
    /// padding over the UTF-8 bytes of the message text, keys as Base64 RSA CSP blobs.
    /// </summary>
    public static class SigningKeyHelper
    {
        /// <summary>
        /// True when any of the keys verifies the signature. A key that cannot be read counts as
        /// not verifying.
        /// </summary>
        public static bool VerifySignedHash(byte[] data, byte[] signature, List<string> base64PublicKeys)
        {
            foreach (var base64PublicKey in base64PublicKeys)
            {
                try
                {
                    using (var rsa = new RSACryptoServiceProvider())
                    {
                        rsa.ImportCspBlob(Convert.FromBase64String(base64PublicKey));
                        if (rsa.VerifyData(data, SHA256.Create(), signature))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex) when (ex is CryptographicException || ex is FormatException)
                {
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The converters below only write, as the app's do; any change to them changes the signed
    /// text.
    /// </summary>
    public class DateTimeOffsetConverter : JsonConverter<DateTimeOffset>
    {
        public override DateTimeOffset ReadJson(JsonReader reader, Type objectType, DateTimeOffset existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override void WriteJson(JsonWriter writer, DateTimeOffset value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToUniversalTime().ToString(new System.Globalization.CultureInfo("de-DE")));
        }
    }

    public class DateTimeConverter : JsonConverter<DateTime>
    {
        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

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
            writer.WriteValue(value?.ToString(new System.Globalization.CultureInfo("de-DE")));
        }
    }

    /// <summary>
    /// Leaves the named properties out and orders the rest by Order, then by name, as the app does.
    /// </summary>
    public class IgnorePropertiesResolver : DefaultContractResolver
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

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization)
                .OrderBy(p => p.Order ?? int.MaxValue)
                .ThenBy(p => p.PropertyName)
                .ToList();
        }
    }
}
