/*
 * Reads and writes settings.json as a whole JObject inside the folder given by SettingsPathInfos;
 * callers edit the object between load and write.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.IO;

namespace ZenvoTro.SetupActions
{
    public class SettingsHelper
    {
        private readonly SettingsPathInfos _settingsPathInfos;

        /// <summary>
        /// Each instance gets its own serializer, which omits members equal to their defaults and
        /// writes enums as names; callers use it to convert sections to and from typed objects.
        /// </summary>
        public JsonSerializer Serializer { get; } = CreateSerializer();

        public SettingsHelper(SettingsPathInfos settingsPathInfos)
        {
            _settingsPathInfos = settingsPathInfos;
        }

        public static JsonSerializer CreateSerializer()
        {
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                Converters = { new StringEnumConverter() }
            });
        }

        public void WriteSettings(JObject settings)
        {
            var settingsFilePath = Path.Combine(_settingsPathInfos.SettingsFolderPath, "settings.json");
            // The folder is created on the first write, and the file is replaced rather than
            // appended to, written indented.
            if (!Directory.Exists(_settingsPathInfos.SettingsFolderPath))
            {
                Directory.CreateDirectory(_settingsPathInfos.SettingsFolderPath);
            }

            using (var streamWriter = new StreamWriter(settingsFilePath, false))
            {
                using (JsonWriter writer = new JsonTextWriter(streamWriter))
                {
                    writer.Formatting = Newtonsoft.Json.Formatting.Indented;
                    settings.WriteTo(writer);
                }
            }
        }

        /// <summary>
        /// Throws when the folder or file is missing or the content is not a JSON object; callers
        /// catch this and start from an empty object.
        /// </summary>
        public JObject LoadSettings()
        {
            var settingsFilePath = Path.Combine(_settingsPathInfos.SettingsFolderPath, "settings.json");

            return LoadJson(settingsFilePath);
        }

        private static JObject LoadJson(string path)
        {
            using (StreamReader streamReader = new StreamReader(path))
            {
                return JObject.Parse(streamReader.ReadToEnd());
            }
        }
    }
}
