using System;

namespace ZenvoTro.Core
{
    /// <summary>
    /// Creates random GUIDs.
    /// </summary>
    public class GuidProvider : IGuidProvider
    {
        /// <summary>
        /// Each call returns a new, random GUID.
        /// </summary>
        public Guid CreateGuid()
        {
            return Guid.NewGuid();
        }
    }
}
