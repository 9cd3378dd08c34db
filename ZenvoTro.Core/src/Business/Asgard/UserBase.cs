/*
 * Abstract base holding the identity, contact, visibility, status and rights fields shared by both
 * user records.
 */
namespace ZenvoTro.Core.Business.Asgard
{
    public abstract class UserBase
    {
        public string Id { get; set; }
        public string AvatarUrl { get; set; }
        public string Email { get; set; }
        public string Login { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Company { get; set; }
        public UserVisibility Visibility { get; set; }
        public UserStatus Status { get; set; }
        /// <summary>
        /// Every new instance starts with Rights.All unless a caller overwrites it.
        /// </summary>
        public Rights Rights { get; set; } = Rights.All;
    }
}
