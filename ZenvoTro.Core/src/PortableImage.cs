namespace ZenvoTro.Core
{
    /// <summary>
    /// An image whose native form depends on the platform.
    /// </summary>
    public interface IPortableImage
    {
    }

    /// <summary>
    /// Base class of the <see cref="IPortableImage{T}"/> implementations.
    /// </summary>
    public abstract class PortableImage<T> : IPortableImage<T>
    {
        /// <summary>
        /// Keeps the platform's image object, exposed as Native.
        /// </summary>
        protected PortableImage(T native)
        {
            Native = native;
        }

        public T Native { get; }
    }
}
