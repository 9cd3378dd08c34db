using System;

namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    /// Used to change the default settings section name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class SettingsSectionAttribute : Attribute
    {
        private readonly string _name;

        /// <summary>
        /// Name replaces the default section name. Because the attribute is inherited, subclasses
        /// keep the base class section unless they declare their own.
        /// </summary>
        public SettingsSectionAttribute(string name)
        {
            _name = name;
        }

        public string Name => _name;
    }
}
