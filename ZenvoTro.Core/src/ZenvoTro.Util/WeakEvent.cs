using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZenvoTro.Util
{
    /// <summary>
    /// An event source that does not keep its handlers' targets alive.
    /// </summary>
    /// <typeparam name="TDelegate">The handler type.</typeparam>
    public class WeakEvent<TDelegate>
        where TDelegate : Delegate
    {
        private readonly List<(WeakReference Target, MethodInfo Method)> _handlers = new List<(WeakReference, MethodInfo)>();

        public void Add(TDelegate handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_handlers)
            {
                foreach (Delegate d in handler.GetInvocationList())
                {
                    // Each delegate of a multicast handler is stored on its own; static methods
                    // have no target and stay until removed.
                    _handlers.Add((d.Target == null ? null : new WeakReference(d.Target), d.Method));
                }
            }
        }

        public void Remove(TDelegate handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_handlers)
            {
                foreach (Delegate d in handler.GetInvocationList())
                {
                    // The last match goes, as with -= on an ordinary event; a handler added twice
                    // needs two removals.
                    int index = _handlers.FindLastIndex(h => h.Method == d.Method && h.Target?.Target == d.Target);
                    if (index >= 0)
                    {
                        _handlers.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the handlers whose target is still alive, and forgets the others.
        /// </summary>
        public void Raise(object sender, EventArgs e)
        {
            List<(object Target, MethodInfo Method)> alive;
            lock (_handlers)
            {
                _handlers.RemoveAll(h => h.Target != null && !h.Target.IsAlive);
                // Snapshot with strong references, so handlers run outside the lock and may call
                // Add or Remove.
                alive = _handlers.Select(h => (h.Target?.Target, h.Method)).ToList();
            }

            foreach (var (target, method) in alive)
            {
                // A target collected between pruning and the snapshot reads as null and is
                // skipped.
                if (target != null || method.IsStatic)
                {
                    // DoNotWrapExceptions lets a handler's exception surface unwrapped; it also
                    // skips the remaining handlers.
                    method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { sender, e }, null);
                }
            }
        }
    }
}
