/*
 * Maps a flags enum to and from a JSON array of names taken from EnumMemberAttribute, matched
 * without regard to case. Reading ORs together the flags that are found, and writing lists every
 * named nonzero flag that is fully set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoTro.Core
{
    /// <summary>
    /// Converts a [Flags] enum to and from an array of the <see cref="EnumMemberAttribute"/> names of its flags.
    /// Unknown names are ignored.
    /// </summary>
    public class FlagEnumStringArraySafeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Unwraps Nullable<T>, so both MyFlags and MyFlags? are handled.
            return (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Type enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null gives null for a nullable target, and the zero value for a plain
                // enum.
                return enumType == objectType ? Enum.ToObject(enumType, 0) : null;
            }

            // The name table is rebuilt by reflection on every call.
            IReadOnlyDictionary<string, long> flags = GetFlags(enumType);
            long value = 0;
            foreach (string name in JArray.Load(reader).Values<string>())
            {
                // A null or unknown name adds nothing. For example, with Read=1 and Write=2, the
                // array ["READ","other","write"] gives 3.
                value |= name != null && flags.TryGetValue(name, out long flag) ? flag : 0;
            }

            return Enum.ToObject(enumType, value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            long flags = Convert.ToInt64(value);
            // Zero-valued members are never written. A named combined member, such as ReadWrite=3,
            // is also listed when all of its bits are set. A boxed nullable reports its underlying
            // enum type, so GetFlags sees the enum itself.
            serializer.Serialize(writer, GetFlags(value.GetType()).Where(f => f.Value != 0 && (flags & f.Value) == f.Value).Select(f => f.Key));
        }

        private static IReadOnlyDictionary<string, long> GetFlags(Type enumType)
        {
            // Fields without an EnumMemberAttribute value are left out. Two names that differ only
            // in case make ToDictionary throw ArgumentException.
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => (Name: f.GetCustomAttribute<EnumMemberAttribute>()?.Value, Value: Convert.ToInt64(f.GetValue(null))))
                .Where(f => f.Name != null)
                .ToDictionary(f => f.Name, f => f.Value, StringComparer.OrdinalIgnoreCase);
        }
    }
}
