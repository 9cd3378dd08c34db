namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   Provides a mean for tracking credential tokens changes.
    /// </summary>
    public class OAuthCredentialsContainer
    {
        /// <summary>
        /// This lock serializes writers so that each credentials swap and its sequence increment
        /// happen as one step relative to other SetCredentials calls.
        /// </summary>
        private readonly object _credentialsLock = new object();

        public OAuthCredentialsContainer(OAuthCredentials credentials)
        {
            Credentials = credentials;
            // The first credentials are sequence 0. Every later SetCredentials increments it, even
            // when the same credentials are set again.
            SequenceNumber = 0;
        }

        /// <summary>
        ///   The underlying <see cref="OAuthCredentials" />.
        /// </summary>
        public OAuthCredentials Credentials { get; private set; }

        /// <summary>
        ///   Change sequence number.
        ///   Refresh operation can completed after a potential
        ///   unauthorized call in case of request pipelining.
        ///   This is a way to detect if the credentials are still
        ///   the same to avoid erroring on legitimate request.
        /// </summary>
        public int SequenceNumber { get; private set; }

        /// <summary>
        ///   Sets new credentials tokens.
        /// </summary>
        /// <param name="credentials">New credentials tokens.</param>
        public void SetCredentials(OAuthCredentials credentials)
        {
            lock (_credentialsLock)
            {
                Credentials = credentials;
                // Callers can record the number before a request and compare it afterwards to see
                // whether a refresh happened meanwhile.
                SequenceNumber++;
            }
        }
    }
}
