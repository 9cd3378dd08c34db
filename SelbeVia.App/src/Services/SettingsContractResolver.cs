/*
 * Newtonsoft.Json contract resolver that attaches the shared ProtectedValueConverter to every
 * property or field marked with ProtectAttribute whose type is string or byte[]. Those members are
 * protected when settings are written and unprotected when read, and all other members keep the
 * default contract.
 */
using SelbeVia.App.Converters;
using ZenvoTro.Core.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;

namespace SelbeVia.App.Services
{
    internal class SettingsContractResolver : DefaultContractResolver
    {
        private readonly ProtectedValueConverter _protectedValueConverter;

        public SettingsContractResolver(ProtectedValueConverter protectedValueConverter)
        {
            _protectedValueConverter = protectedValueConverter;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (member.GetCustomAttribute<ProtectAttribute>() != null)
            {
                // A ProtectAttribute on a member of any other type is ignored, and that member is
                // serialized normally.
                if (GetMemberType(member) == typeof(string) || GetMemberType(member) == typeof(byte[]))
                {
                    property.Converter = _protectedValueConverter;
                }
            }
            return property;
        }

        private static Type GetMemberType(MemberInfo member)
        {
            if (member is PropertyInfo propertyInfo)
            {
                return propertyInfo.PropertyType;
            }

            if (member is FieldInfo fieldInfo)
            {
                return fieldInfo.FieldType;
            }

            // Reached only for a member that is neither a property nor a field, and only when that
            // member carries ProtectAttribute.
            throw new ArgumentException($"Member {member} is not a property of field");
        }
    }
}
