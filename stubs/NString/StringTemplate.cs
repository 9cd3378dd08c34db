// Stand-in for the NString package, which no registry here serves: the template
// formatter and the string extensions the project calls, written from their callers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace NString
{
    /// <summary>
    /// Formats templates whose placeholders name the members of an object: <c>{Name}</c> or <c>{Name:format}</c>.
    /// <c>{{</c> and <c>}}</c> stand for literal braces.
    /// </summary>
    public static class StringTemplate
    {
        private static readonly ConcurrentDictionary<(Type, string), Func<object, object>> _getters = new ConcurrentDictionary<(Type, string), Func<object, object>>();

        public static string Format(string template, object values, bool throwOnMissingValue = true, IFormatProvider formatProvider = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }

            var builder = new StringBuilder(template.Length);
            int i = 0;
            while (i < template.Length)
            {
                char c = template[i];
                if (c == '{' && i + 1 < template.Length && template[i + 1] == '{')
                {
                    builder.Append('{');
                    i += 2;
                }
                else if (c == '}' && i + 1 < template.Length && template[i + 1] == '}')
                {
                    builder.Append('}');
                    i += 2;
                }
                else if (c == '{')
                {
                    int end = template.IndexOf('}', i + 1);
                    if (end < 0)
                    {
                        throw new FormatException($"Unclosed placeholder at position {i} of the template.");
                    }

                    string placeholder = template.Substring(i + 1, end - i - 1);
                    int colon = placeholder.IndexOf(':');
                    string name = colon < 0 ? placeholder : placeholder.Substring(0, colon);
                    string format = colon < 0 ? null : placeholder.Substring(colon + 1);

                    if (TryGetValue(values, name.Trim(), out object value))
                    {
                        builder.Append(ToString(value, format, formatProvider));
                    }
                    else if (throwOnMissingValue)
                    {
                        throw new ArgumentException($"No value was found for the placeholder '{name}'.", nameof(values));
                    }
                    else
                    {
                        builder.Append(template, i, end - i + 1);
                    }

                    i = end + 1;
                }
                else
                {
                    builder.Append(c);
                    i++;
                }
            }

            return builder.ToString();
        }

        private static string ToString(object value, string format, IFormatProvider formatProvider)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (format != null && value is IFormattable formattable)
            {
                return formattable.ToString(format, formatProvider ?? CultureInfo.CurrentCulture);
            }

            return Convert.ToString(value, formatProvider ?? CultureInfo.CurrentCulture);
        }

        private static bool TryGetValue(object values, string name, out object value)
        {
            value = null;
            if (values == null)
            {
                return false;
            }

            if (values is IDictionary dictionary)
            {
                if (!dictionary.Contains(name))
                {
                    return false;
                }

                value = dictionary[name];
                return true;
            }

            var getter = _getters.GetOrAdd((values.GetType(), name), key => CreateGetter(key.Item1, key.Item2));
            if (getter == null)
            {
                return false;
            }

            value = getter(values);
            return true;
        }

        private static Func<object, object> CreateGetter(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            MemberInfo member = (MemberInfo)type.GetProperty(name, flags) ?? type.GetField(name, flags);
            Func<object, object> read = member switch
            {
                PropertyInfo property when property.GetIndexParameters().Length == 0 => property.GetValue,
                FieldInfo field => field.GetValue,
                _ => null,
            };
            if (read == null)
            {
                return null;
            }

            var converterAttribute = member.GetCustomAttribute<StringTemplateValueConverterAttribute>();
            if (converterAttribute == null)
            {
                return read;
            }

            var converter = (IStringTemplateValueConverter)Activator.CreateInstance(converterAttribute.ConverterType);
            Type valueType = member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;
            return o =>
            {
                object raw = read(o);
                return converter.CanConvert(raw?.GetType() ?? valueType) ? converter.Convert(raw) : raw;
            };
        }
    }
}
