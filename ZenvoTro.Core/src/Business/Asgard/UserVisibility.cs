/*
 * Visibility of a user; None is value 0, so a default UserVisibility is None.
 */
namespace ZenvoTro.Core.Business.Asgard
{
    public enum UserVisibility
    {
        None,
        Public,
        Private
    }
}
