namespace ZenvoTro.Communication
{
    /// <summary>
    /// Tells where the public properties of a request go.
    /// </summary>
    public enum HandleRequestPropertiesAs
    {
        /// <summary>
        /// Only the route and header templates read them.
        /// </summary>
        None,

        /// <summary>
        /// Each property is added to the query string.
        /// </summary>
        QueryString,

        /// <summary>
        /// The request is serialized as the JSON body.
        /// </summary>
        Body
    }
}
