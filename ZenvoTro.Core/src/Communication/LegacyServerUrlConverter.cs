using System;
using Newtonsoft.Json;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    ///   Convert legacy url to new url.
    ///   This is a temporary workaround, it will be removed once all CylaLio services will have been updated.
    /// </summary>
    public class LegacyServerUrlConverter : JsonConverter
    {
        /// <summary>
        /// The match is case-insensitive, and everything from this segment onward is cut from the
        /// URL.
        /// </summary>
        private readonly string pfv2Context = "/pfv2/api";

        /// <inheritdoc />
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // This is never called, because CanWrite is false and Json.NET writes the value
            // itself.
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = reader.Value?.ToString();
            if (value == null)
            {
                return null;
            }

            var index = value.IndexOf(pfv2Context, StringComparison.OrdinalIgnoreCase);
            return index <= 0 ? value : value.Substring(0, index + 1);
        }

        /// <inheritdoc />
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }
    }
}
