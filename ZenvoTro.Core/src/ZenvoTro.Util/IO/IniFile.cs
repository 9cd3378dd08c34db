using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZenvoTro.Util.IO
{
    /// <summary>
    /// The sections and keys of an INI file (such as desktop.ini), written in the order they were set.
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Section and key names compare case-sensitively, so "Section" and "section" become two
        /// sections.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Sets the value of a key of a section.
        /// </summary>
        public string this[string section, string key]
        {
            set
            {
                if (!_sections.TryGetValue(section, out var keys))
                {
                    _sections[section] = keys = new Dictionary<string, string>();
                }
                // Setting a key again replaces its value in place.
                keys[key] = value;
            }
        }

        /// <summary>
        /// Writes the file, in UTF-16 so that the shell reads any character.
        /// </summary>
        public void Save(string path)
        {
            var text = new StringBuilder();
            foreach (var section in _sections)
            {
                text.Append('[').Append(section.Key).AppendLine("]");
                foreach (var key in section.Value)
                {
                    text.Append(key.Key).Append('=').AppendLine(key.Value);
                }
            }
            // Encoding.Unicode is UTF-16 little-endian with a byte order mark; an existing file is
            // overwritten.
            File.WriteAllText(path, text.ToString(), Encoding.Unicode);
        }
    }
}
