/*
 * Runs a named-pipe server on a background thread and tells shell extensions to reload their
 * configuration by broadcasting a registered window message. Start launches ListeningLoop,
 * registers the message, blocks until the loop has created its first pipe or given up, and then
 * broadcasts. The loop serves one client at a time: it waits for a connection, reads one
 * ShellExtensionMessage, passes it to the base class's ProcessMessage, sends any non-null reply,
 * and disconnects. Stop sets _stopping and disposes the pipe from the caller's thread, waits up to
 * one second for the worker, and broadcasts again.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using ZenvoTro.Business.ShellExtensionListener;
using ZenvoTro.Core;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Windows.Win32;
using ITimer = ZenvoTro.Core.ITimer;

namespace ZenvoTro.Windows.Business
{
	public class ShellExtensionListener : ShellExtensionListenerBase
	{
		/// <summary>
		/// RegisterWindowMessage returns the same id to every process that registers this string,
		/// which is how listeners recognise the broadcast.
		/// </summary>
		private const string RefreshMessage = "Raltezo.Shell.Extension.RefreshMessage";

		private const int BufferSize = 4096;

		/// <summary>
		/// Shared between the worker thread and Stop; null means the loop creates a fresh instance
		/// on its next pass.
		/// </summary>
		private NamedPipeServerStream _pipeServer;

		private Thread _worker;

		/// <summary>
		/// Zero until Start registers the message; while it is zero, RefreshShellConfiguration
		/// sends nothing.
		/// </summary>
		private uint _messageId;

		/// <summary>
		/// Volatile so that the worker thread sees the write Stop makes.
		/// </summary>
		private volatile bool _stopping;

		/// <summary>
		/// The worker sets this once, either after its first pipe exists or on exit, so the wait in
		/// Start cannot block forever.
		/// </summary>
		private readonly AutoResetEvent _startedEvent;

		private readonly string _pipeName;
		private readonly ILogger _logger;

		public ShellExtensionListener(IAppInfoProvider appInfoProvider, ITimer notificationTimer, ILoggerFactory loggerFactory)
			: base(notificationTimer, loggerFactory)
		{
			// The pipe name is the application GUID, so clients must connect with that same
			// string.
			_pipeName = appInfoProvider.Guid;
			_startedEvent = new AutoResetEvent(false);
			_logger = loggerFactory.CreateLogger<ShellExtensionListener>();
		}

		public override void Start()
		{
			base.Start();
			_stopping = false;
			_worker = new Thread(ListeningLoop) { Name = "Shell Extension Listener", IsBackground = true };
			_worker.Start();

			_messageId = NativeMethods.RegisterWindowMessage(RefreshMessage);
			_logger.Info().WithMessage("Registered refresh message = {0}", _messageId).Log();

			// Blocks until the pipe exists, so the refresh broadcast below reaches extensions only
			// once a pipe is there to answer them.
			_startedEvent.WaitOne();
			RefreshShellConfiguration();
		}

		public override void RefreshShellConfiguration()
		{
			if (_messageId != 0)
			{
				_logger.Info().WithMessage("Refreshing configuration").Log();
				// A posted broadcast returns without waiting for the recipients, and it carries no
				// parameters.
				NativeMethods.BroadcastSystemMessage(NativeMethods.MessageBroadcastFlags.BSF_POSTMESSAGE, IntPtr.Zero, _messageId, IntPtr.Zero, IntPtr.Zero);
			}
		}

		protected override void NotifyItemChanged(string path, bool recursive)
		{
			Interop.NotifyItemChanged(path, recursive);
		}


		/// <summary>
		/// True only when the focused control in the foreground window is an Edit whose parent is a
		/// SysTreeView32.
		/// </summary>
		protected override bool IsUserEditingFolderNameInExplorerTreeView()
		{
			var focusedControl = Interop.GetFocusedControlInForegroundWindow();
			if (focusedControl.IsValid
			    && focusedControl.ClassName == "Edit")
			{
				var treeViewHasFocus = focusedControl.GetParent();
				if (treeViewHasFocus.IsValid
				    && treeViewHasFocus.ClassName == "SysTreeView32") // Explorer tree view class name
					return true;
			}
			return false;
		}

		public void WaitListenerStarted()
		{
			using (var conn = new NamedPipeClientStream(_pipeName))
			{
				byte[] buffer = new byte[0];
				// Connect has no timeout, so this blocks until a server instance accepts the
				// connection.
				conn.Connect();
				conn.Write(buffer, 0, buffer.Length);
			}
		}

		public override void Stop()
		{
			base.Stop();
			if (_worker != null)
			{
				try
				{
					// This is set before the dispose so that the ObjectDisposedException path ends
					// the loop rather than creating a new pipe.
					_stopping = true;
					_pipeServer?.Dispose();
					if (!_worker.Join(1000))
					{
						_logger.Warning().WithMessage("The listener thread did not stop in time").Log();
					}
				}
				finally
				{
					// Clearing these lets Start run again, and the broadcast tells extensions that
					// the listener has gone.
					_worker = null;
					_pipeServer = null;
					RefreshShellConfiguration();
				}
			}
		}

		private NamedPipeServerStream CreateNamedPipe()
		{
			var pipeSecurity = new PipeSecurity();
			var sid = WindowsIdentity.GetCurrent().User;
			// This is the only rule, and it grants the current user's SID data, attribute and
			// new-instance rights plus ReadPermissions.
			pipeSecurity.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadData | PipeAccessRights.WriteData | PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes | PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes | PipeAccessRights.CreateNewInstance | PipeAccessRights.ReadPermissions, AccessControlType.Allow));
			// Message mode delivers each write as a whole message; the options are synchronous, so
			// WaitForConnection blocks the thread.
			return NamedPipeServerStreamAcl.Create(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Message, PipeOptions.None, BufferSize, BufferSize, pipeSecurity);
		}

		private void ListeningLoop()
		{
			bool signalized = false;
			try
			{
				while (!_stopping)
				{
					// The pipe instance is reused across connections and recreated only after a
					// failure or dispose has nulled it.
					_pipeServer = _pipeServer ?? CreateNamedPipe();
					if (!signalized)
					{
						_startedEvent.Set();
						signalized = true;
					}
					try
					{
						try
						{
							_pipeServer.WaitForConnection();
							var message = _pipeServer.ReceiveMessage<ShellExtensionMessage>();
							var reply = ProcessMessage(message);
							if (reply != null)
							{
								_pipeServer.SendMessage(reply);
							}
						}
						finally
						{
							// Disconnect frees the instance for the next client; on a disposed
							// pipe it throws ObjectDisposedException, which is caught below.
							_pipeServer?.Disconnect();
						}
					}
					catch (ObjectDisposedException)
					{
						// Drops the disposed pipe; unless _stopping is set, the next pass creates
						// a new one.
						_pipeServer = null;
					}
					catch (ThreadAbortException)
					{
						break;
					}
					catch (Exception e)
					{
						_logger.Error().WithException(e).Log();
						// A pipe that failed is discarded so the next iteration starts over with a
						// new instance.
						_pipeServer?.Dispose();
						_pipeServer = null;
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception e)
			{
				_logger.Error().WithException(e).Log();
			}
			finally
			{
				_pipeServer?.Dispose();
				_pipeServer = null;
				// If CreateNamedPipe threw before the first signal, this releases Start anyway.
				if (!signalized)
					_startedEvent.Set();
			}
		}
	}
}
