namespace ZenvoTro.Core.FileSystem
{
    /// <summary>
    /// Contains <see cref="ILocalFileSystemEntry"/> extension methods.
    /// </summary>
    public static class LocalFileSystemEntryExtensions
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="ILocalFileSystemEntry"/> has the <see cref="LocalFileAttributes.System"/> attribute.
        /// </summary>
        public static bool IsSystem(this ILocalFileSystemEntry entry)
            => entry.Attributes.HasFlag(LocalFileAttributes.System);

        /// <summary>
        /// Gets a value indicating whether this <see cref="ILocalFileSystemEntry"/> has the <see cref="LocalFileAttributes.Hidden"/> attribute.
        /// </summary>
        public static bool IsHidden(this ILocalFileSystemEntry entry)
            => entry.Attributes.HasFlag(LocalFileAttributes.Hidden);

        /// <summary>
        /// Gets a value indicating whether this <see cref="ILocalFileSystemEntry"/> has the <see cref="LocalFileAttributes.Temporary"/> attribute.
        /// </summary>
        public static bool IsTemporary(this ILocalFileSystemEntry entry)
            => entry.Attributes.HasFlag(LocalFileAttributes.Temporary);

        /// <summary>
        /// Gets a value indicating whether this <see cref="ILocalFileSystemEntry"/> has the <see cref="LocalFileAttributes.ReparsePoint"/> attribute.
        /// </summary>
        public static bool IsReparsePoint(this ILocalFileSystemEntry entry)
            => entry.Attributes.HasFlag(LocalFileAttributes.ReparsePoint);
    }
}
