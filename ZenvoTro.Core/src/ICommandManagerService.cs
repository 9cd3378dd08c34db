/*
 * Lets code request that command availability be re-evaluated, and observe such requests.
 */
using System;

namespace ZenvoTro.Core
{
    public interface ICommandManagerService
    {
        void InvalidateRequerySuggested();
        event EventHandler RequerySuggested;
    }
}
