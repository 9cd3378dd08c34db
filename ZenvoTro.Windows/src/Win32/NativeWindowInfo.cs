/*
 * Wraps a native window handle so callers can read its class name, title and parent. A zero handle
 * is invalid, and every member except IsValid throws for it.
 */
using System;

namespace ZenvoTro.Windows.Win32
{
    public class NativeWindowInfo
    {
        private readonly IntPtr _hWnd;
        public NativeWindowInfo(IntPtr hWnd)
        {
            _hWnd = hWnd;
        }

        public bool IsValid => _hWnd != IntPtr.Zero;
        public string ClassName => IsValid ? Interop.GetClassName(_hWnd) : throw new InvalidOperationException("The underlying window handle is invalid.");
        public string Text => IsValid ? Interop.GetWindowText(_hWnd) : throw new InvalidOperationException("The underlying window handle is invalid.");

        /// <summary>
        /// The parent may be a zero handle, so callers should check IsValid on the result.
        /// </summary>
        public NativeWindowInfo GetParent() => IsValid
            ? new NativeWindowInfo(NativeMethods.GetParent(_hWnd))
            : throw new InvalidOperationException("The underlying window handle is invalid.");
    }
}
