/*
 * Declares a disposable wait-cursor scope and a way to invalidate the cursor.
 */
namespace SelbeVia.ViewModels.Services
{
    using System;

    public interface ICursorService
    {
        IDisposable ShowWaitCursor();
        void InvalidateCursor();
    }
}
