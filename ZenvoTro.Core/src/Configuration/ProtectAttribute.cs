using System;

namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    /// Specifies that the marked field or property should be protected by encryption.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ProtectAttribute : Attribute
    {
    }
}
