/*
 * Account states of a user; Unknown is value 0, so a default UserStatus reads Unknown.
 */
namespace ZenvoTro.Core.Business.Asgard
{
    public enum UserStatus
    {
        Unknown,
        Internal,
        Pending,
        Closed,
        Suspended,
        Open
    }
}
