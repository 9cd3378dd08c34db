using System.Collections.Concurrent;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Business
{
    /// <summary>
    /// Base class for a <see cref="IMimeTypeResolver"/> that asks the system, remembering its answers.
    /// </summary>
    public abstract class MimeTypeResolverBase : IMimeTypeResolver
    {
        private readonly ConcurrentDictionary<string, string> _mimeTypes = new ConcurrentDictionary<string, string>();

        /// <inheritdoc />
        public string GetMimeTypeForExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return null;
            }

            // Keys are normalized, so ".PDF" and "pdf" share one entry. Unknown extensions cache
            // their null too, so the system is not asked again for a cached extension.
            return _mimeTypes.GetOrAdd(extension.TrimStart('.').ToLowerInvariant(), GetMimeTypeExternal);
        }

        /// <summary>
        /// Gets the MIME type of an extension (lower case, without its dot) from the system; <see langword="null"/> when unknown.
        /// </summary>
        protected abstract string GetMimeTypeExternal(string extension);
    }
}
