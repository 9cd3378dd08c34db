/*
 * Converts a flags enum value into the names that a derived class maps in ValueNameMap. Each entry
 * whose key HasFlag reports as set is included, and the names are joined with commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NString;

namespace ZenvoTro.Communication
{
    public abstract class EnumFlagsStringTemplateConverterBase<TEnum> : StringTemplateValueConverter<TEnum> where TEnum : Enum
    {
        protected abstract IReadOnlyDictionary<TEnum, string> ValueNameMap { get; }

        /// <summary>
        /// When true, names are separated by ", " instead of ",", e.g. "name, content" rather than
        /// "name,content".
        /// </summary>
        public virtual bool HumanReadable => false;

        public override object Convert(TEnum value)
        {
            var propertyNames =
                ValueNameMap
                .Where(p => value.HasFlag(p.Key))
                .Select(x => x.Value);

            return string.Join(HumanReadable ? ", " : ",", propertyNames);
        }
    }
}
