namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    /// Marks a settings section kept per user.
    /// </summary>
    public interface IUserSettingsSection
    {
    }
}
