using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZenvoTro.Mvvm;

namespace ZenvoTro.CommonUI.Dialogs
{
    /// <summary>
    /// The view model of a message shown by <see cref="DialogServiceBase{TWindow}"/>: the text, its icon and the result of the button chosen.
    /// </summary>
    internal class MessageDialogViewModel : DialogViewModelBase
    {
        public MessageDialogViewModel(string message, MessageDialogType type)
        {
            Message = message;
            // Error and Warning get their system icons; every other type gets Information.
            var icon = type == MessageDialogType.Error ? SystemIcons.Error : type == MessageDialogType.Warning ? SystemIcons.Warning : SystemIcons.Information;
            // The system icon's handle becomes a WPF bitmap once per message.
            Icon = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public override string WindowAutomationId => "MessageDialog";

        public string Message { get; }

        public ImageSource Icon { get; }

        /// <summary>
        /// The result of the button the user chose; null while none was.
        /// </summary>
        public MessageDialogResult? Result { get; private set; }

        /// <summary>
        /// Adds a button that closes the message with <paramref name="result"/>, labelled with the system's text for it.
        /// </summary>
        public void AddButton(MessageDialogResult result, MessageDialogResult defaultResult, MessageDialogResult cancelResult)
        {
            // Indexes of the system's message box button texts.
            int textIndex = result == MessageDialogResult.Yes ? 5 : result == MessageDialogResult.No ? 6 : 0;
            RightButtons.Add(new DialogButton
            {
                Text = Marshal.PtrToStringUni(MB_GetString(textIndex)),
                IsDefault = result == defaultResult,
                IsCancel = result == cancelResult,
                Command = new DelegateCommand(() =>
                {
                    // Result is set before the close request, so ShowMessage can read it once
                    // ShowDialog returns.
                    Result = result;
                    OnCloseRequested(true);
                })
            });
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MB_GetString(int button);
    }
}
