namespace ZenvoTro.Core.Business.Sharing
{
    /// <summary>
    /// Mode of a share sent by mail
    /// </summary>
    public enum SharingMode
    {
        /// <summary>
        /// Mail is 0; not the AllowedSharingTypes flags of the same names.
        /// </summary>
        Mail,
        Link
    }
}
