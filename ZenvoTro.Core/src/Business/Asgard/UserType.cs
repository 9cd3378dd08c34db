/*
 * Kinds of user; Unknown is 0, the default, and telemetry calls take a nullable UserType.
 */
namespace ZenvoTro.Core.Business.Asgard
{
    public enum UserType
    {
        Unknown,
        User,
        Contact,
        Substitute,
        Administrator,
        Supervisor,
        Reseller,
        Client,
        Support
    }
}
