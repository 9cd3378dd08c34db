using System;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   Event arguments for language changed event.
    /// </summary>
    public class LanguageChangedEventArgs : EventArgs
    {
        /// <summary>
        ///   Initializes a new instance for class <see cref="LanguageChangedEventArgs" />.
        /// </summary>
        public LanguageChangedEventArgs()
        {
        }
    }
}
