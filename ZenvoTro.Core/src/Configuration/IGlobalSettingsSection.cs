namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    /// Marks a settings section shared by all users.
    /// </summary>
    public interface IGlobalSettingsSection
    {
    }
}
