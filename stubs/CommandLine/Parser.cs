// Stand-in for the CommandLine package (attribute-based command line parser): fills an options object from the arguments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CommandLine.Attributes;

namespace CommandLine
{
    public static class Parser
    {
        /// <summary>
        /// Parses <paramref name="args"/> into a new <typeparamref name="TOptions"/>: the positional arguments fill the
        /// properties marked <see cref="RequiredArgumentAttribute"/> in position order, then <c>-name value</c> pairs fill
        /// those marked <see cref="OptionalArgumentAttribute"/> (names compared case-insensitively); absent optional
        /// arguments get their default value.
        /// </summary>
        /// <returns>false when a required argument is missing, a name is unknown or given twice, a name has no value,
        /// a value can't be converted to the property type, or extra positional arguments remain.</returns>
        public static bool TryParse<TOptions>(string[] args, out TOptions options) where TOptions : new()
        {
            options = default;
            var result = new TOptions();
            var properties = typeof(TOptions).GetProperties();
            var required = properties
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<RequiredArgumentAttribute>()))
                .Where(x => x.Attribute != null)
                .OrderBy(x => x.Attribute.Position)
                .ToList();
            var optional = properties
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<OptionalArgumentAttribute>()))
                .Where(x => x.Attribute != null)
                .ToDictionary(x => x.Attribute.Name, x => x, StringComparer.OrdinalIgnoreCase);

            if (args.Length < required.Count)
            {
                return false;
            }
            for (int i = 0; i < required.Count; i++)
            {
                if (args[i].StartsWith("-") || !TrySetValue(result, required[i].Property, args[i]))
                {
                    return false;
                }
            }

            var given = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = required.Count; i < args.Length; i += 2)
            {
                if (!args[i].StartsWith("-") || i + 1 >= args.Length)
                {
                    return false;
                }
                var name = args[i].Substring(1);
                if (!optional.TryGetValue(name, out var argument) || !given.Add(name)
                    || !TrySetValue(result, argument.Property, args[i + 1]))
                {
                    return false;
                }
            }

            foreach (var argument in optional.Values.Where(x => !given.Contains(x.Attribute.Name)))
            {
                var type = Nullable.GetUnderlyingType(argument.Property.PropertyType) ?? argument.Property.PropertyType;
                var defaultValue = argument.Attribute.DefaultValue;
                if (defaultValue != null && !type.IsInstanceOfType(defaultValue))
                {
                    defaultValue = type.IsEnum
                        ? Enum.ToObject(type, defaultValue)
                        : Convert.ChangeType(defaultValue, type, CultureInfo.InvariantCulture);
                }
                argument.Property.SetValue(result, defaultValue);
            }

            options = result;
            return true;
        }

        private static bool TrySetValue(object target, PropertyInfo property, string text)
        {
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object value;
            if (type == typeof(string))
            {
                value = text;
            }
            else if (type.IsEnum)
            {
                var name = Enum.GetNames(type).FirstOrDefault(n => n.Equals(text, StringComparison.OrdinalIgnoreCase));
                if (name == null)
                {
                    return false;
                }
                value = Enum.Parse(type, name);
            }
            else if (type == typeof(bool))
            {
                if (!bool.TryParse(text, out var flag))
                {
                    return false;
                }
                value = flag;
            }
            else
            {
                try
                {
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    return false;
                }
            }
            property.SetValue(target, value);
            return true;
        }
    }
}
