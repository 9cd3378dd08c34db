using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Util;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Content types that have a special meaning in the business logic
    /// </summary>
    public static class KnownContentTypes
    {
        /// <summary>
        /// The generic folder content type.
        /// </summary>
        public const string Folder = "application/vnd.raltezo.folder";

        /// <summary>
        /// The folder with miniatures content type.
        /// </summary>
        public const string FolderWithMiniatures = "application/vnd.raltezo.folder.image";

        /// <summary>
        /// The personal space content type.
        /// </summary>
        public const string MyFiles = "application/vnd.raltezo.folder.myFiles";

        /// <summary>
        /// The Recycle Bin content type. This is the Trash.
        /// </summary>
        public const string RecycleBin = "application/vnd.raltezo.folder.bin";

        /// <summary>
        /// The Personal Legal Archive content type.
        /// </summary>
        public const string Archive = "application/vnd.raltezo.folder.rootLegalArchive";

        /// <summary>
        /// The vnd.raltezo.folder.sharingUpload content type.
        /// </summary>
        /// <remarks>The type of the folders that are shared and intended to be used in the ClassicShareView dialog to make a bookmark to easily select them.</remarks>
        public const string SharingUpload = "application/vnd.raltezo.folder.sharingUpload";
    }
}
