/*
 * Keeps all settings as one JObject read from a JSON file, plus a cache of typed section objects
 * filled from it. LoadAsync reads the per-user local file, falls back to the common file and then
 * to an empty object, and refills every cached section. GetSettings, SaveAsync and
 * DeleteSectionFromInMemorySettings throw until LoadAsync has completed. Per-user sections are
 * filled from the shared user defaults first and then from that user's own block. SaveAsync writes
 * every cached section back into the JObject and saves it to the local file.
 */
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Security;
using ZenvoTro.Core.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace ZenvoTro.Configuration
{
	/// <summary>
	/// Provides access to global application settings and per-user settings
	/// </summary>
	public class SettingsProvider : ISettingsProvider
	{
		/// <summary>
		/// Each child of this key is one user's block, keyed by user id, holding that user's
		/// sections by section name.
		/// </summary>
		public const string UsersSectionName = "$Users";
		/// <summary>
		/// A top-level key, not a child of the users key; its sections supply defaults for every
		/// user.
		/// </summary>
		public const string DefaultUserSectionName = "$Users.Default";
		public const string SettingsFileName = "settings.json";

		/// <summary>
		/// Maps user id to section type to section instance, and sits in _sections under its own
		/// type so that load and save can tell it apart from global sections.
		/// </summary>
		private class UsersSection : ConcurrentDictionary<string, ConcurrentDictionary<Type, object>>
		{
		}

		private readonly IFileSystemProvider _fileSystem;
		private readonly IAppInfoProvider _appInfoProvider;
		private readonly JsonSerializer _serializer;

		/// <summary>
		/// One instance per section type, so repeated GetSettings calls return the same object, and
		/// LoadAsync refills these instances in place.
		/// </summary>
		private readonly ConcurrentDictionary<Type, object> _sections = new ConcurrentDictionary<Type, object>();
		private readonly ConcurrentDictionary<Type, string> _sectionNames = new ConcurrentDictionary<Type, string>();

		private JObject _settings;

		/// <summary>
		/// Constructs the <see cref="SettingsProvider"/>
		/// </summary>
		/// <param name="fileSystem">Used to persist settings to the user's file system</param>
		/// <param name="appInfoProvider">Provides information on the app's file system paths</param>
		public SettingsProvider(IFileSystemProvider fileSystem, IAppInfoProvider appInfoProvider, IDataProtectionService dataProtectionService)
		{
			_fileSystem = fileSystem;
			_appInfoProvider = appInfoProvider;

			// Ignore leaves default-valued members out of saved JSON. Replace makes each Populate
			// build new collections rather than append to the ones already in a cached section.
			// Enums are stored as names.
			_serializer = JsonSerializer.Create(new JsonSerializerSettings
			{
				DefaultValueHandling = DefaultValueHandling.Ignore,
				Converters = { new StringEnumConverter() },
				ContractResolver = new SettingsContractResolver(new ProtectedValueConverter(dataProtectionService)),
				ObjectCreationHandling = ObjectCreationHandling.Replace,
			});
		}

		public async Task LoadAsync()
		{
			var localFile = await GetLocalSettingsFileAsync();

			JObject settings;
			// Async methods cannot take out parameters, so the parsed object comes back through
			// this holder.
			var outParseResult = new Ref<JObject>();
			// The common file is used only when the local file is missing or does not parse as a
			// JSON object.
			if (await TryLoadJsonAsync(localFile, outParseResult))
				settings = outParseResult.Value;
			else if (await TryLoadJsonAsync(await GetCommonSettingsFileAsync(), outParseResult))
				settings = outParseResult.Value;
			else
				settings = new JObject();

			// The cache is snapshotted because GetSettings may add sections concurrently.
			foreach (var section in _sections.Values.ToList())
			{
				if (section is UsersSection usersSettings)
					LoadUsersSection(settings, usersSettings);
				else
					LoadSection(settings, section);
			}

			// Published only after the cached sections are refilled; on the first load,
			// GetSettings keeps throwing until this point.
			_settings = settings;
		}

		public async Task SaveAsync()
		{
			var settings = GetLoadedSettingsOrThrow();

			// Each cached section overwrites only its own key, so sections in the file that
			// nothing has requested are written back unchanged.
			foreach (var section in _sections.Values.ToList())
			{
				if (section is UsersSection usersSettings)
					SaveUsersSection(settings, usersSettings);
				else
					SaveSection(settings, section);
			}

			var saveFile = await GetLocalSettingsFileAsync();
			await SaveJsonAsync(saveFile, settings);
		}

		public TSettings GetSettings<TSettings>()
			where TSettings : class, IGlobalSettingsSection, new()
		{
			var settings = GetLoadedSettingsOrThrow();
			return (TSettings)_sections.GetOrAdd(
				typeof(TSettings),
				_ => CreateSection<TSettings>(settings));
		}

		public TSettings GetSettings<TSettings>(string userId)
			where TSettings : class, IUserSettingsSection, new()
		{
			var settings = GetLoadedSettingsOrThrow();
			return (TSettings)
				((UsersSection)_sections.GetOrAdd(typeof(UsersSection), _ => new UsersSection()))
				.GetOrAdd(userId, _ => new ConcurrentDictionary<Type, object>())
				.GetOrAdd(
					typeof(TSettings),
					_ => CreateSection<TSettings>(GetJObjectForUser(settings, userId), GetJObjectForUserDefaults(settings)));
		}

		/// <summary>
		/// A missing users key or missing user yields a new empty object that is not attached to
		/// settings, so reading never changes the loaded JSON.
		/// </summary>
		private static JObject GetJObjectForUser(JObject settings, string userId)
		{
			var usersSettings = settings[UsersSectionName];
			if (usersSettings == null)
				usersSettings = new JObject();

			var userSettings = usersSettings[userId];
			if (userSettings == null)
				userSettings = new JObject();

			return (JObject)userSettings;
		}

		private static JObject GetJObjectForUserDefaults(JObject settings)
		{
			var usersSettings = settings[DefaultUserSectionName];
			if (usersSettings == null)
				usersSettings = new JObject();

			return (JObject)usersSettings;
		}

		private async Task<ILocalFile> GetLocalSettingsFileAsync()
		{
			var path = _appInfoProvider.GetUserAppDataPath();
			var folder = await _fileSystem.GetFolderAsync(path);
			await folder.CreateAsync();
			return await folder.GetFileAsync(SettingsFileName);
		}

		private async Task<ILocalFile> GetCommonSettingsFileAsync()
		{
			var path = _appInfoProvider.GetCommonAppDataPath();
			var folder = await _fileSystem.GetFolderAsync(path);
			return await folder.GetFileAsync(SettingsFileName);
		}

		/// <summary>
		/// Returns false for a missing file or for text that is not a JSON object; a parse failure
		/// is caught rather than thrown.
		/// </summary>
		private static async Task<bool> TryLoadJsonAsync(ILocalFile file, Ref<JObject> result)
		{
			if (!(await file.ExistsAsync()))
				return false;

			using (var stream = await file.OpenReadAsync())
			using (var streamReader = new StreamReader(stream))
			{
				try
				{
					var text = streamReader.ReadToEnd();
					result.Value = JObject.Parse(text);
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		private static async Task SaveJsonAsync(ILocalFile file, JObject json)
		{
			using (var stream = await file.OpenWriteAsync())
			{
				// Truncating first stops a shorter new document from leaving old bytes at the end
				// of the file.
				stream.SetLength(0);
				using (var streamWriter = new StreamWriter(stream))
				{
					streamWriter.Write(json.ToString());
				}
			}
		}

		private void LoadSection(JObject settings, object section, JObject settingsDefaults = null)
		{
			var settingName = GetCachedSectionName(section);

			// Defaults are applied first and the section's own values second, so the later
			// Populate wins. For example, defaults {"Theme":"Dark"} with user {} give Dark, but
			// user {"Theme":"Light"} gives Light.
			if (settingsDefaults != null)
			{
				var defaults = settingsDefaults[settingName];
				if (defaults == null)
					defaults = new JObject();

				using (var reader = defaults.CreateReader())
					_serializer.Populate(reader, section);
			}

			var sub = settings[settingName];
			if (sub == null)
				sub = new JObject();

			using (var reader = sub.CreateReader())
				_serializer.Populate(reader, section);
		}

		private void LoadUsersSection(JObject settings, UsersSection usersSection)
		{
			var usersSettings = settings[UsersSectionName] ?? new JObject();
			var defaultsForAllUsers = GetJObjectForUserDefaults(settings);

			foreach (var section in usersSection)
			{
				var userId = section.Key;
				var userSettings = (JObject)usersSettings[userId] ?? new JObject();

				foreach (var userSection in section.Value.Values)
				{
					LoadSection(userSettings, userSection, defaultsForAllUsers);
				}
			}
		}

		private void SaveSection(JObject settings, object section)
		{
			var sectionName = GetCachedSectionName(section);
			// The whole key is replaced, so members dropped by DefaultValueHandling.Ignore vanish
			// from the saved section.
			settings[sectionName] = JObject.FromObject(section, _serializer);
		}

		private void SaveUsersSection(JObject settings, UsersSection usersSection)
		{
			var usersSettings = settings[UsersSectionName] ?? new JObject();

			foreach (var section in usersSection)
			{
				var userId = section.Key;
				var userSettings = (JObject)usersSettings[userId] ?? new JObject();

				foreach (var userSection in section.Value.Values)
				{
					SaveSection(userSettings, userSection);
				}

				// The block is stored back because it may be a new object created for a user who
				// had no entry in the file.
				usersSettings[userId] = userSettings;
			}

			// The users object is stored back for the same reason, since it is new when the file
			// had no users key.
			settings[UsersSectionName] = usersSettings;
		}

		private string GetCachedSectionName(object section)
		{
			return _sectionNames.GetOrAdd(
				section.GetType(),
				type => GetSectionName(type));
		}

		/// <summary>
		/// Throws InvalidOperationException for a type without SettingsSectionAttribute, so every
		/// section class must carry it.
		/// </summary>
		public static string GetSectionName(Type sectionType)
		{
			if (sectionType == null)
				throw new ArgumentNullException(nameof(sectionType));

			var attr = sectionType.GetTypeInfo().GetCustomAttribute<SettingsSectionAttribute>();
			if (attr == null)
				throw new InvalidOperationException("The type '" + sectionType.FullName + "' isn't declared as a settings section");
			return attr.Name;
		}

		private TSettings CreateSection<TSettings>(JObject settings, JObject settingsDefaults = null)
			where TSettings : class, new()
		{
			var section = new TSettings();

			LoadSection(settings, section, settingsDefaults);

			return section;
		}

		/// <summary>
		/// This changes only the loaded JSON; if a section of that name is cached, SaveAsync writes
		/// it back.
		/// </summary>
		public void DeleteSectionFromInMemorySettings(string sectionName)
		{
			var settings = GetLoadedSettingsOrThrow();
			settings.Remove(sectionName);
		}

		private JObject GetLoadedSettingsOrThrow()
		{
			var settings = _settings;
			if (settings == null)
				throw new InvalidOperationException("The settings haven't been loaded yet");

			return settings;
		}
	}
}
