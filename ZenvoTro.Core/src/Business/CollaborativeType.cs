/*
 * Three-way marker, None being the zero default, then Mine, Theirs.
 */
namespace ZenvoTro.Core.Business
{
    public enum CollaborativeType
    {
        None,
        Mine,
        Theirs
    }
}
