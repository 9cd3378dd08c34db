/*
 * Attribute that overrides, for one property, the script type, default value and assignment text
 * the generator would otherwise derive; all three are inserted verbatim.
 */
using System;

namespace ZenvoTro.SetupActions
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IssAttribute : Attribute
    {
        public string DefaultValue { get; }

        public string AssignedValue { get; }

        public string IssType { get; }

        public IssAttribute(string issType, string defaultValue, string assignedValue)
        {
            IssType = issType;
            DefaultValue = defaultValue;
            AssignedValue = assignedValue;
        }
    }
}
