// Stand-in for the CommandLine package (attribute-based command line parser): an optional named argument.
namespace CommandLine.Attributes
{
    /// <summary>
    /// An argument given as <c>-name value</c>; when it is absent the property gets <see cref="DefaultValue"/>.
    /// </summary>
    public sealed class OptionalArgumentAttribute : BaseArgumentAttribute
    {
        public OptionalArgumentAttribute(object defaultValue, string name, string description, bool isCollection = false)
            : base(name, description, isCollection)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; }
    }
}
