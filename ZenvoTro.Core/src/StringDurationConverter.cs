using System;
using Newtonsoft.Json;
using ZenvoTro.Util;

namespace ZenvoTro.Core
{
    /// <summary>
    /// Reads a <see cref="Duration"/> from its ISO 8601 text ("P1W"); null gives the default (no duration).
    /// </summary>
    public class StringDurationConverter : JsonConverter
    {
        /// <summary>
        /// Read-only: with CanWrite false the serializer writes Duration its own way and never
        /// calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Duration);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string text = reader.Value?.ToString();
            // reader.Value is null for a JSON null, so that gives default(Duration) like an empty
            // string.
            return string.IsNullOrEmpty(text) ? default(Duration) : Duration.Parse(text);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
