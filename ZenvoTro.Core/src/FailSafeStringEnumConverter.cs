using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenvoTro.Core
{
    /// <summary>
    /// Reads an enum from its name like <see cref="StringEnumConverter"/>, but an unknown name gives the value 0.
    /// </summary>
    public class FailSafeStringEnumConverter : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                // Enum.ToObject needs the enum type itself, so a nullable enum is unwrapped; the
                // result is 0 even when no member has that value.
                return Enum.ToObject(Nullable.GetUnderlyingType(objectType) ?? objectType, 0);
            }
        }
    }
}
