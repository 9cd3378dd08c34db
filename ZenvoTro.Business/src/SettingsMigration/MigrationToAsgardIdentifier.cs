/*
 * Re-keys the user's section of settings.json in the user app-data folder. The section stored
 * under the id returned by GetLegacyUserIdAsync is moved to the Asgard user id. The whole file is
 * read as a JToken, and the work goes on only when no section exists yet for the Asgard id. The id
 * property is then swapped and the file is rewritten, indented. Returns true only after a rewrite.
 * A missing file, an existing Asgard section or a missing section for the fetched id gives false,
 * and so does any exception, which is logged.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoTro.Business.SettingsMigration
{
    public class MigrationToAsgardIdentifier : IAccountMigration
    {
        private readonly IFileSystemProvider _fileSystem;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IPostfilesCommunicationService _postfilesCommunicationService;
        private readonly ILogger _logger;

        public MigrationToAsgardIdentifier(IFileSystemProvider fileSystemProvider, IAppInfoProvider appInfoProvider, IPostfilesCommunicationService postfilesCommunicationService, ILoggerFactory loggerFactory)
        {
            _fileSystem = fileSystemProvider;
            _appInfoProvider = appInfoProvider;
            _postfilesCommunicationService = postfilesCommunicationService;
            _logger = loggerFactory.CreateLogger<MigrationToAsgardIdentifier>();
        }

        public async Task<bool> ExecuteAsync(string asgardUserId, CancellationToken cancellationToken)
        {
            try
            {
                // The file path is built from the app-data folder plus settings.json.
                var settingsFile = await _fileSystem.GetFileAsync(PathHelper.Combine(_appInfoProvider.GetUserAppDataPath(), "settings.json"));
                if (await settingsFile.ExistsAsync())
                {
                    var settingsJson = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }; //< We tell the parser to not parse dates. This avoid unwanted changes in settings format.
                    JToken settings = null;
                    using (var reader = new StreamReader(await settingsFile.OpenReadAsync()))
                    {
                        settings = JsonConvert.DeserializeObject<JToken>(await reader.ReadToEndAsync(), settingsJson);
                    }
                    //check if there is not already an Asgard identifier in settings
                    if (settings is not null && GetUserJObject(settings, asgardUserId) is null)
                    {
                        _logger.Info().WithMessage($"Settings migration to Asgard user identifier {asgardUserId} has started").Log();
                        // The service is called only when a migration is needed, so runs where
                        // nothing needs to move skip the call.
                        var postfilesId = await _postfilesCommunicationService.GetLegacyUserIdAsync(cancellationToken);
                        var userSettings = GetUserJObject(settings, postfilesId);
                        // The user object's parent is its JProperty under $Users; if no section
                        // exists for the fetched id, nothing is written.
                        if (userSettings?.Parent is JProperty postfilesIdProperty)
                        {
                            var asgardUserIdProperty = new JProperty(asgardUserId, userSettings);
                            // Replace keeps the property's position and contents and changes only
                            // its name to the Asgard id.
                            postfilesIdProperty.Replace(asgardUserIdProperty);
                            using (var output = new StreamWriter(await settingsFile.OpenWriteAsync()))
                            using (JsonWriter writer = new JsonTextWriter(output))
                            {
                                // Clears the existing bytes first, so a shorter JSON text leaves
                                // no trailing old content.
                                output.BaseStream.SetLength(0);
                                writer.Formatting = Formatting.Indented;
                                await settings.WriteToAsync(writer, cancellationToken);
                                _logger.Info().WithMessage($"Settings migration from PostFiles identifier {postfilesId} to Asgard identifier {asgardUserId} is complete").Log();
                                // Returning inside the using blocks disposes and flushes the
                                // writers first; an error during that disposal still reaches the
                                // catch below and yields false.
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation exceptions are also caught here, so a cancelled run logs an error
                // and returns false.
                _logger.Error().WithMessage($"Settings migration to Asgard user identifier {asgardUserId} has failed!").WithException(ex).Log();
            }
            return false;
        }

        private JObject GetUserJObject(JToken settings, string userId)
        {
            // Returns null when $Users or the id entry is missing, or when the entry is not a JSON
            // object.
            return settings["$Users"]?[userId] as JObject;
        }
    }
}
