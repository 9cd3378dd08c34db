namespace ZenvoTro.Business.Jwt
{
    /// <summary>
    /// A <see cref="TokenValidationException"/> thrown when the token access time is expired.
    /// </summary>
    public class TokenExpiredException : TokenValidationException
    {
    }
}
