using System;
using System.IO;

namespace ZenvoTro.Core
{
    /// <summary>
    /// Gives access to a stored resource until it is disposed.
    /// </summary>
    public class ResourceHandle : IDisposable
    {
        public ResourceHandle(Stream stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// Gets the content of the resource.
        /// </summary>
        public Stream Stream { get; }

        public void Dispose()
        {
            // The stream may be null; disposing the handle disposes the stream, so readers must
            // finish first.
            Stream?.Dispose();
        }
    }
}
