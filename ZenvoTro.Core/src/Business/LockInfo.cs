using System;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Lock details. ItemInfo.Lock holds null when unlocked, and GetLockType maps IsMine to
    /// LockedByMe or LockedByOther.
    /// </summary>
    public class LockInfo
    {
        /// <summary>
        ///   Gets or sets the creation date of the lock in UTC.
        /// </summary>
        public DateTime CreationDateUtc { get; set; }

        /// <summary>
        ///   Gets or sets the name of the owner of the lock.
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        ///   Gets or sets the URL of the owner of the lock.
        /// </summary>
        public string OwnerUrl { get; set; }

        /// <summary>
        ///   Indicates whether the lock owner is the current user.
        /// </summary>
        public bool IsMine { get; set; }
    }
}
