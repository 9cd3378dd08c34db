namespace ZenvoTro.Communication
{
    /// <summary>
    /// Maps the context names of the requests to the path prefixes of their APIs.
    /// </summary>
    public interface IApiContextResolver
    {
        void SetApiContext(string contextName, string contextUri);

        /// <summary>
        /// Gives the prefix set for contextName through SetApiContext.
        /// </summary>
        string ResolveApiContext(string contextName);
    }
}
