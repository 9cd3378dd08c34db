/*
 * Image wrapper exposing its underlying platform image as typed Native.
 */
namespace ZenvoTro.Core
{
    public interface IPortableImage<out T> : IPortableImage
    {
        T Native { get; }
    }
}
