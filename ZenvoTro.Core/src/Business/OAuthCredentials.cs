using System;
using System.Collections.Generic;
using NString;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   OAuth authenticated tokens.
    /// </summary>
    public class OAuthCredentials
    {
        /// <summary>
        ///   Creates a new instance of <see cref="OAuthCredentials" />.
        /// </summary>
        /// <param name="displayName">A display name to disambiguate tokens in case of multi-account (typically user login/email).</param>
        /// <param name="accessToken">An access token to use when performing requests.</param>
        /// <param name="refreshToken">A refresh token to use to regenerate a new access token.</param>
        /// <param name="tokenExpirationDateUtc">The expiration date in UTC of token access.</param>
        public OAuthCredentials(string accessToken, string refreshToken, DateTime tokenExpirationDateUtc, string displayName)
        {
            // Instances are immutable. Any change, such as a new display name, produces a new
            // object.
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            TokenExpirationDateUtc = tokenExpirationDateUtc;
            DisplayName = displayName;
        }

        /// <summary>
        ///   Display name given by service.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        ///   Access token to use when performing requests.
        /// </summary>
        public string AccessToken { get; }

        /// <summary>
        ///   Refresh token to use to regenerate a new access token.
        /// </summary>
        public string RefreshToken { get; }

        /// <summary>
        ///   Expiration date in UTC of access token.
        /// </summary>
        public DateTime TokenExpirationDateUtc { get; }

        /// <summary>
        ///   Indicates that this <see cref="OAuthCredentials" /> instance contains complete credentials tokens.
        /// </summary>
        public bool AreComplete => !AccessToken.IsNullOrEmpty() && !RefreshToken.IsNullOrEmpty();

        /// <summary>
        ///   Creates a new instance of <see cref="OAuthCredentials" /> but with new <see cref="DisplayName" />.
        /// </summary>
        /// <param name="displayName">Display name to replace.</param>
        /// <returns>A new instance with the new <paramref name="displayName" /> and previous values.</returns>
        public OAuthCredentials WithDisplayName(string displayName)
        {
            // The tokens and expiry are carried over unchanged, so the copy is equal to this
            // instance only if displayName matches too.
            return new OAuthCredentials(AccessToken, RefreshToken, TokenExpirationDateUtc, displayName);
        }

        /// <summary>
        ///   Creates a new credentials container using this credentials.
        /// </summary>
        /// <returns>A credentials container.</returns>
        public OAuthCredentialsContainer CreateContainer()
        {
            return new OAuthCredentialsContainer(this);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Only the display name is ever printed, so logging this object never exposes either
            // token.
            return DisplayName.IsNullOrEmpty() ? "{OAuth token}" : "{OAuth token (" + DisplayName + ")}";
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // All four fields take part, so two credentials with the same tokens but different
            // display names are not equal.
            return obj is OAuthCredentials other && DisplayName == other.DisplayName && AccessToken == other.AccessToken && RefreshToken == other.RefreshToken && TokenExpirationDateUtc == other.TokenExpirationDateUtc;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash combines the same four fields as Equals, which keeps equal instances
            // hashing alike. Null strings hash to 0 through EqualityComparer. The multiplications
            // rely on int arithmetic wrapping on overflow.
            var hashCode = -358661936;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DisplayName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(AccessToken);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(RefreshToken);
            hashCode = hashCode * -1521134295 + TokenExpirationDateUtc.GetHashCode();
            return hashCode;
        }
    }
}
