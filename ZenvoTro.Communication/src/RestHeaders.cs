/*
 * Custom X- header names kept in one place as constants; HTTP compares header names
 * case-insensitively.
 */
namespace ZenvoTro.Communication
{
    internal static class RestHeaders
    {
        public const string LastModificationDate = "X-Last-Modification-Date";
        public const string DeviceId = "X-DeviceId";
        public const string UploadId = "X-Upload-Id";
        public const string ClientId = "X-Client-Id";
    }
}
