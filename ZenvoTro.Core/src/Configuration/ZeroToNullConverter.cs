/*
 * Maps an optional int in JSON so that 0 and null both read back as no value, while any other
 * number is kept.
 */
using System;
using Newtonsoft.Json;

namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    ///   Reads an <see cref="int"/>? where 0 means no value.
    /// </summary>
    public class ZeroToNullConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null value is written as a JSON null, which ReadJson turns back into null.
            writer.WriteValue((int?)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Json.NET gives integers as Int64, so Convert.ToInt32 narrows them. For example, JSON
            // 5 gives 5, and a number outside the int range throws OverflowException.
            var value = reader.Value == null ? 0 : Convert.ToInt32(reader.Value);
            // 0 becomes null, so JSON 0 and JSON null both give an empty int?.
            return value == 0 ? null : (object)value;
        }

        /// <inheritdoc />
        public override bool CanConvert(Type objectType)
        {
            // Only int? is accepted, so a plain int property is never converted here.
            return objectType == typeof(int?);
        }
    }
}
