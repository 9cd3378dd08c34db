/*
 * Full user profile extending the shared user fields with contact, location, organisational and
 * locale details, all settable strings except the user type.
 */
namespace ZenvoTro.Core.Business.Asgard
{
    public class DetailedUser : UserBase
    {
        public string AccountCreator { get; set; }
        public string Address { get; set; }
        public string Biography { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Department { get; set; }
        public string Function { get; set; }
        public string Locale { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// Timezone and Locale are free strings; nothing here checks their format.
        /// </summary>
        public string Timezone { get; set; }
        public UserType UserType{ get; set; }
        public string Workspace { get; set; }
        public string ZipCode { get; set; }
    }
}
