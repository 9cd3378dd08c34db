/*
 * Describes an application by code, display texts, version, URL and string metadata; UpdateInfo
 * extends it.
 */
using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Business
{
    public class EasyApplication
    {
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// System.Version compares by major, minor, build and revision numbers.
        /// </summary>
        public Version Version { get; set; }
        public string ApplicationUrl { get; set; }
        public IDictionary<string, string> Metadata { get; set; }
    }
}
