using System.Collections.Concurrent;
using System.Threading;

namespace ZenvoTro.Util.Threading
{
    /// <summary>
    /// Holds named values that flow with the logical call (the current async flow and the tasks it starts).
    /// </summary>
    public static class CallContext
    {
        /// <summary>
        /// One AsyncLocal per key, made on first set and never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AsyncLocal<object>> Values = new ConcurrentDictionary<string, AsyncLocal<object>>();

        public static void SetData(string key, object value)
        {
            Values.GetOrAdd(key, _ => new AsyncLocal<object>()).Value = value;
        }

        public static object GetData(string key)
        {
            // An unset key reads as null, the same as a key set to null.
            return Values.TryGetValue(key, out var value) ? value.Value : null;
        }
    }
}
