using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace ZenvoTro.Windows.Business.RestartManager
{
    /// <summary>
    /// A Restart Manager session, which tells the processes using a file.
    /// </summary>
    public class RestartManagerWrapper : IDisposable
    {
        private const int ErrorMoreData = 234;
        /// <summary>
        /// Room for the session key plus its terminating null.
        /// </summary>
        private const int SessionKeyLength = 32;

        /// <summary>
        /// Valid only while _started is true.
        /// </summary>
        private uint _sessionHandle;
        private bool _started;

        /// <summary>
        /// Starts the session; dispose the wrapper to end it.
        /// </summary>
        /// <exception cref="RestartManagerException">The session could not be started.</exception>
        public RestartManagerWrapper Initialize()
        {
            int error = RmStartSession(out _sessionHandle, 0, new StringBuilder(SessionKeyLength + 1));
            if (error != 0)
            {
                throw new RestartManagerException($"Could not start a Restart Manager session (error {error}).");
            }
            _started = true;
            return this;
        }

        /// <summary>
        /// Gets the ids of the processes that use the file.
        /// </summary>
        /// <exception cref="RestartManagerException">The Restart Manager failed.</exception>
        public IEnumerable<int> FindUsingProcesses(string path)
        {
            // A registration error skips the loop and is reported by the exception below.
            int error = RmRegisterResources(_sessionHandle, 1, new[] { path }, 0, null, 0, null);
            var processes = new RM_PROCESS_INFO[0];
            uint count = 0;
            // The first RmGetList call uses an empty array, so it returns ERROR_MORE_DATA with the
            // needed size. The array is then grown and the call retried. The loop repeats if more
            // processes appear between calls. With no users the first call succeeds and gives an
            // empty list.
            while (error == 0 || error == ErrorMoreData)
            {
                uint rebootReasons = 0;
                // On input count is the array capacity; on output it is the number of entries
                // filled.
                error = RmGetList(_sessionHandle, out uint needed, ref count, processes, ref rebootReasons);
                if (error == 0)
                {
                    // Take(count) because the array can be larger than the filled part.
                    return processes.Take((int)count).Select(p => p.Process.dwProcessId).ToList();
                }
                processes = new RM_PROCESS_INFO[needed];
                count = needed;
            }
            throw new RestartManagerException($"Could not list the processes using {path} (error {error}).");
        }

        public void Dispose()
        {
            // Makes Dispose safe to repeat, and it never ends a session that was not started.
            if (_started)
            {
                _started = false;
                RmEndSession(_sessionHandle);
            }
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmStartSession(out uint sessionHandle, int sessionFlags, StringBuilder sessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint sessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint sessionHandle, uint fileCount, string[] fileNames, uint applicationCount, RM_UNIQUE_PROCESS[] applications, uint serviceCount, string[] serviceNames);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint sessionHandle, out uint processInfoNeeded, ref uint processInfoCount, [In, Out] RM_PROCESS_INFO[] affectedApplications, ref uint rebootReasons);

        [StructLayout(LayoutKind.Sequential)]
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public FILETIME ProcessStartTime;
        }

        /// <summary>
        /// Layout and string buffer sizes must match the native RM_PROCESS_INFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string strAppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string strServiceShortName;
            public int ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            /// <summary>
            /// Marshals as the 4-byte native BOOL.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }
    }
}
