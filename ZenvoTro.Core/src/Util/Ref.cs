namespace ZenvoTro.Core.Util
{
    /// <summary>
    /// Holds a value that a method can set for its caller, as an out parameter would in an async method.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class Ref<T>
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// Converting a null Ref throws NullReferenceException rather than giving default(T).
        /// </summary>
        public static implicit operator T(Ref<T> reference) => reference.Value;
    }
}
