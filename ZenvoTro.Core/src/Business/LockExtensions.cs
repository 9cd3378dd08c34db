namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   Provides an usful extension to <see cref="LockInfo" />.
    /// </summary>
    public static class LockExtensions
    {
        /// <summary>
        ///   Gets the lock type from the lock information.
        ///   Returns <see cref="LockType.None" /> if the item isn't locked.
        /// </summary>
        /// <param name="lock">Information about item lock or null if unlocked.</param>
        /// <returns>The lock type.</returns>
        public static LockType GetLockType(this LockInfo @lock)
        {
            // An extension method can be called on a null receiver. Null means unlocked here, so
            // this check prevents a NullReferenceException for unlocked items.
            if (@lock == null)
            {
                return LockType.None;
            }

            return @lock.IsMine ? LockType.LockedByMe : LockType.LockedByOther;
        }
    }
}
