/*
 * Plugs a URL fixer into AutoMapper configuration. Every property map whose source member carries
 * FixPostFilesRelativeUrlOnAutoMapAttribute takes its value from FixPostFilesRelativeUrlConverter.
 * That converter passes the source string through the fixer's FixPostFilesRelativeUrl.
 */
using AutoMapper;
using System.Reflection;

namespace ZenvoTro.Communication
{
    public static class FixPostFilesRelativeUrlConfigurator
    {
        public static void ConfigureFixPostFilesRelativeUrl(this IMapperConfigurationExpression cfg, IPostFilesRelativeUrlFixer postFilesRelativeUrlFixer)
        {
            // Applied to the property maps when the configuration is built. Maps whose source
            // member lacks the attribute keep their default mapping.
            cfg.ForAllPropertyMaps(x => x.SourceMember.GetCustomAttribute(typeof(FixPostFilesRelativeUrlOnAutoMapAttribute)) != null, (propertyMap, config) =>
            {
                // A converter sharing the one fixer is created for each attributed property map,
                // and the member is resolved by its source name.
                config.MapFrom<object, object, string, string>(new FixPostFilesRelativeUrlConverter(postFilesRelativeUrlFixer), propertyMap.SourceMember.Name);
            });
        }
    }

    public class FixPostFilesRelativeUrlConverter : IMemberValueResolver<object, object, string, string>
    {
        private readonly IPostFilesRelativeUrlFixer _postFilesRelativeUrlFixer;

        public FixPostFilesRelativeUrlConverter(IPostFilesRelativeUrlFixer postFilesRelativeUrlFixer)
        {
            _postFilesRelativeUrlFixer = postFilesRelativeUrlFixer;
        }

        /// <summary>
        /// Source and destination objects are ignored; only the source member's string is
        /// transformed.
        /// </summary>
        public string Resolve(object source, object destination, string sourceMember, string destMember, ResolutionContext context)
        {
            return _postFilesRelativeUrlFixer.FixPostFilesRelativeUrl(sourceMember);
        }
    }

    /// <summary>
    /// A marker with no data; only its presence on a source property matters, and it can be applied
    /// once per property.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class FixPostFilesRelativeUrlOnAutoMapAttribute : System.Attribute
    {
    }
}
