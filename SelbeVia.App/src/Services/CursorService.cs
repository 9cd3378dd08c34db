using System;
using System.Windows;
using System.Windows.Input;
using SelbeVia.ViewModels.Services;

namespace SelbeVia.App.Services
{
    public class CursorService : ICursorService
    {
        /// <summary>
        /// Restores the captured cursor on dispose, and does nothing once there is no current
        /// application.
        /// </summary>
        private class CursorResetter : IDisposable
        {
            private readonly Cursor _oldCursor;

            public CursorResetter(Cursor oldCursor)
            {
                _oldCursor = oldCursor;
            }

            public void Dispose()
            {
                Application.Current?.Dispatcher.Invoke(() => Mouse.OverrideCursor = _oldCursor);
            }
        }

        private Cursor _waitCursor;

        /// <summary>
        /// Set the cursor and returns an IDisposible to reset the old cursor.
        /// </summary>
        /// <param name="cursor">The new cursor.</param>
        /// <returns></returns>
        public IDisposable SetCursor(Cursor cursor)
        {
            Cursor oldCursor = null;
            // OverrideCursor is read and written through the dispatcher, so callers on any thread
            // can use this.
            Application.Current.Dispatcher.Invoke(() =>
            {
                oldCursor = Mouse.OverrideCursor;
            });
            // Callers get null here; a using block accepts null.
            if (oldCursor == cursor)
            {
                // Cursor already the expected one, nothing to reset
                return null;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                Mouse.OverrideCursor = cursor;
            });
            return new CursorResetter(oldCursor);
        }

        /// <summary>
        /// Set the busy cursor and returns an IDisposible to reset the old cursor.
        /// </summary>
        /// <returns></returns>
        public IDisposable ShowWaitCursor()
        {
            // Kept until InvalidateCursor clears it, and read again from Cursors.Wait on the next
            // call.
            if (_waitCursor == null)
            {
                _waitCursor = Cursors.Wait;
            }
            return SetCursor(_waitCursor);
        }

        /// <summary>
        /// Invalidate the wait cursor in order to reload it from application's theme.
        /// </summary>
        public void InvalidateCursor()
        {
            _waitCursor = null;
        }
    }
}
