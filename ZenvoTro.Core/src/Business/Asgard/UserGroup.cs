/*
 * Plain identifier and name pair describing a user group.
 */
namespace ZenvoTro.Core.Business.Asgard
{
    public class UserGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
