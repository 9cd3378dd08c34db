using System;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   Information about the storage space of the account.
    /// </summary>
    public class StorageInfo
    {
        /// <summary>
        ///   Storage without any quota.
        /// </summary>
        public static readonly StorageInfo UnlimitedStorage = new StorageInfo { MaxSpace = -1 };

        /// <summary>
        ///   Gets or sets the maximum space (negative when unlimited).
        /// </summary>
        public long MaxSpace { get; set; }

        /// <summary>
        ///   Gets or sets the used space.
        /// </summary>
        public long UsedSpace { get; set; }

        /// <summary>
        ///   Gets or sets the size of the recycle bin.
        /// </summary>
        public long RecycleBinSize { get; set; }

        /// <summary>
        ///   Indicates whether the storage has a quota.
        /// </summary>
        public bool IsLimited => MaxSpace >= 0;

        /// <summary>
        ///   Gets the remaining free space.
        /// </summary>
        public long FreeSpace => IsLimited ? Math.Max(0, MaxSpace - UsedSpace) : long.MaxValue;

        /// <summary>
        ///   Indicates whether the used space exceeds the quota.
        /// </summary>
        public bool IsQuotaExceeded => IsLimited && UsedSpace > MaxSpace;
    }
}
