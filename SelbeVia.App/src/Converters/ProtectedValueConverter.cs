/*
 * Newtonsoft.Json converter that runs string and byte array values through the data protection
 * service on write and reverses that on read. A null value is written as JSON null. Any read that
 * cannot be turned back into the requested type yields null instead of throwing.
 */
using ZenvoTro.Core.Security;
using Newtonsoft.Json;
using System;

namespace SelbeVia.App.Converters
{
    internal class ProtectedValueConverter : JsonConverter
    {
        private readonly IDataProtectionService _dataProtectionService;

        public ProtectedValueConverter(IDataProtectionService dataProtectionService)
        {
            _dataProtectionService = dataProtectionService;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string) || objectType == typeof(byte[]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            switch (value)
            {
                case null:
                {
                    writer.WriteNull();
                    break;
                }

                case string s:
                {
                    writer.WriteValue(_dataProtectionService.Protect(s));
                    break;
                }

                case byte[] b:
                {
                    writer.WriteValue(_dataProtectionService.Protect(b));
                    break;
                }

                default:
                {
                    throw new NotSupportedException();
                }
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Only string tokens are read; a JSON null or any other token type returns null.
            if (!(reader.Value is string protectedData)) return null;
            try
            {
                if (objectType == typeof(string))
                {
                    // An empty string comes back as an empty string without calling Unprotect.
                    return protectedData == "" ? "" : _dataProtectionService.Unprotect(protectedData);
                }

                if (objectType == typeof(byte[]))
                {
                    // Byte arrays are expected as Base64 text and are decoded before they are
                    // unprotected.
                    var data = System.Convert.FromBase64String(protectedData);
                    return _dataProtectionService.Unprotect(data);
                }

                // This is thrown inside the try, so the catch below also turns an unsupported
                // target type into null.
                throw new NotSupportedException();
            }
            catch
            {
                // In case the value is not well Base64-formatted, ignore it, DataProtection will error out otherwise
                return null;
            }
        }
    }
}
