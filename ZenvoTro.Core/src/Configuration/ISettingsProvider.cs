using System.Threading.Tasks;

namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    /// Gives access to global application settings and per-user settings, and persists them.
    /// </summary>
    public interface ISettingsProvider
    {
        /// <summary>
        /// Loads the settings; must be called before any section is read.
        /// </summary>
        Task LoadAsync();

        /// <summary>
        /// Saves every section read so far.
        /// </summary>
        Task SaveAsync();

        /// <summary>
        /// Gets a global section.
        /// </summary>
        TSettings GetSettings<TSettings>()
            where TSettings : class, IGlobalSettingsSection, new();

        /// <summary>
        /// Gets a section of a user.
        /// </summary>
        TSettings GetSettings<TSettings>(string userId)
            where TSettings : class, IUserSettingsSection, new();
    }
}
