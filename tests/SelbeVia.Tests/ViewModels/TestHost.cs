using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SelbeVia.Tests.Core;
using SelbeVia.ViewModels.Services;
using ZenvoTro.Core;
using ZenvoTro.Core.Security;
using ZenvoTro.Mvvm;

namespace SelbeVia.Tests.ViewModels
{
    /// <summary>
    /// Stands in for the WPF and operating system services of the application: dialogs (messages recorded, questions
    /// answered with <see cref="Answer"/>, dialog windows recorded after their load), dispatcher (runs in place), application,
    /// cursor, certificate display, file dialogs (<see cref="OpenPaths"/>, <see cref="SavePath"/>), launcher and DPAPI
    /// (a reversible scrambling).
    /// </summary>
    public class TestHost : IDialogService, IDispatcherService, IApplication, ICursorService, ICertificateSelectionUI,
        IFileSelectionProvider, ILauncher, IDataProtectionService, IDisposable
    {
        public TestAppInfoProvider AppInfo { get; set; }

        public ConcurrentQueue<string> Messages { get; } = new ConcurrentQueue<string>();

        public MessageDialogResult Answer { get; set; } = MessageDialogResult.Yes;

        public DialogViewModelBase Dialog { get; private set; }

        public int QuitCount { get; private set; }

        public Queue<string> OpenPaths { get; } = new Queue<string>();

        public string SavePath { get; set; }

        public string Launched { get; private set; }

        public MessageDialogResult ShowMessage(string message, string title = null, MessageDialogType image = MessageDialogType.Information,
            MessageDialogButton button = MessageDialogButton.OK, MessageDialogResult defaultResult = MessageDialogResult.OK,
            MessageDialogResult cancelResult = MessageDialogResult.OK)
        {
            Messages.Enqueue(message);
            return button == MessageDialogButton.YesNo ? Answer : MessageDialogResult.OK;
        }

        public bool? ShowDialog(DialogViewModelBase viewModel, bool lazyLoad = false)
        {
            viewModel.OnLoad();
            Dialog = viewModel;
            return null;
        }

        public void Invoke(Action action) => action();

        public void BeginInvoke(Action action) => action();

        public void Quit() => QuitCount++;

        public IDisposable ShowWaitCursor() => this;

        public void InvalidateCursor()
        {
        }

        public void DisplayCertificate(X509Certificate2 certificate)
        {
        }

        public IReadOnlyCollection<string> ShowOpenFilesOrFoldersDialog() => ShowOpenDialog();

        public IReadOnlyCollection<string> ShowOpenDialog(bool isFolderPicker = false, bool multiSelect = false) => new[] { OpenPaths.Dequeue() };

        public string ShowSaveDialog(bool isFolderPicker = false, string initialFileName = null) => SavePath;

        public IProcess Run(string fileName, string arguments = null, bool useShellExecute = true)
        {
            Launched = fileName;
            return null;
        }

        public IProcess RunAsAdmin(string fileName, string arguments = null, bool useShellExecute = true) => Run(fileName, arguments, useShellExecute);

        public FindAssociatedExecutableResult FindAssociatedExecutable(string documentPath) => throw new NotSupportedException();

        public byte[] Protect(byte[] clearBytes) => clearBytes.Select(b => (byte)(b ^ 0x5A)).ToArray();

        public byte[] Unprotect(byte[] protectedBytes) => Protect(protectedBytes);

        public string Protect(string clearText) => Convert.ToBase64String(Protect(Encoding.UTF8.GetBytes(clearText)));

        public string Unprotect(string protectedText) => Encoding.UTF8.GetString(Unprotect(Convert.FromBase64String(protectedText)));

        public void Dispose()
        {
        }
    }
}
