/*
 * Prefixes a post-files relative URL with the API context resolved for "postfiles" and drops its
 * leading slashes; context "ctx/" and "/a/b" give "ctx/a/b". With a blank context or URL it
 * returns the URL with leading slashes trimmed, or null for null.
 */
using NString;
using System;

namespace ZenvoTro.Communication
{
    public class PostFilesRelativeUrlFixer : IPostFilesRelativeUrlFixer
    {
        private readonly IApiContextResolver _apiContextResolver;

        public PostFilesRelativeUrlFixer(IApiContextResolver apiContextResolver)
        {
            _apiContextResolver = apiContextResolver;
        }

        public string FixPostFilesRelativeUrl(string postFilesRelativeUrl)
        {
            var apiContext = _apiContextResolver.ResolveApiContext("postfiles");
            if (apiContext.IsNullOrWhiteSpace() || postFilesRelativeUrl.IsNullOrWhiteSpace())
                return postFilesRelativeUrl?.TrimStart('/');

            var postFilesRelativeUrlWithoutSlash = postFilesRelativeUrl?.TrimStart('/');
            // The two are joined without a separator, so the context must end with one.
            return apiContext + postFilesRelativeUrlWithoutSlash;
        }
    }
}
