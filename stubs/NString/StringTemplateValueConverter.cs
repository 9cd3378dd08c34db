// Stand-in for the NString package: the value converters StringTemplate applies to a member.
using System;

namespace NString
{
    /// <summary>
    /// Converts a member's value before <see cref="StringTemplate"/> writes it.
    /// </summary>
    public interface IStringTemplateValueConverter
    {
        bool CanConvert(Type type);

        object Convert(object value);
    }

    /// <summary>
    /// Converts values of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class StringTemplateValueConverter<T> : IStringTemplateValueConverter
    {
        public virtual bool CanConvert(Type type)
        {
            return typeof(T).IsAssignableFrom(type);
        }

        public abstract object Convert(T value);

        object IStringTemplateValueConverter.Convert(object value)
        {
            return Convert((T)value);
        }
    }

    /// <summary>
    /// Names the converter that <see cref="StringTemplate"/> applies to the member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class StringTemplateValueConverterAttribute : Attribute
    {
        public StringTemplateValueConverterAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; }
    }
}
