/*
 * Plain user record adding a login-capability flag and display name to the shared user fields.
 */
namespace ZenvoTro.Core.Business.Asgard
{
    public class BasicUser : UserBase
    {
        public bool CanAuthenticate { get; set; }

        public string DisplayName { get; set; }
    }
}
