/*
 * Starts processes, optionally elevated, and finds the executable Windows associates with a file's
 * extension. Run and RunAsAdmin share one start path that differs only in the shell verb. The
 * result is wrapped in a ProcessWrapper even when no process was started. The association lookup
 * calls the Shell API twice: first for the buffer size, then for the path.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using NString;
using ZenvoTro.Business;
using ZenvoTro.Core;
using ZenvoTro.Util.IO;

namespace ZenvoTro.Windows.Business
{
    public class Launcher : ILauncher
    {
        /// <summary>
        /// Results compared against AssocQueryString's return value. The size query is expected to
        /// give AssociationFailure (1), and the filling call AssociationSuccess (0).
        /// </summary>
        private const uint AssociationSuccess = 0;
        private const uint AssociationFailure = 1;

        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint AssocQueryString(AssocFlags flags, AssocStringType stringType, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);

        public IProcess Run(string fileName, string arguments = null, bool useShellExecute = true)
        {
            return RunImplementation(fileName, arguments, useShellExecute);
        }

        public IProcess RunAsAdmin(string fileName, string arguments = null, bool useShellExecute = true)
        {
            // The runas verb takes effect only when useShellExecute is true; with false the verb
            // is ignored and no elevation happens.
            return RunImplementation(fileName, arguments, useShellExecute, "runas");
        }

        private static IProcess RunImplementation(string fileName, string arguments = null, bool useShellExecute = true, string verb = null)
        {
            var process = new Process();
            ProcessStartInfo processStartInfo = CreateProcessStartInfo(fileName, arguments, useShellExecute);
            processStartInfo.Verb = verb;
            process.StartInfo = processStartInfo;
            // Start returns false when no new process was started, and the wrapper then holds null
            // instead of a process.
            return new ProcessWrapper(process.Start() ? process : null);
        }

        private static ProcessStartInfo CreateProcessStartInfo(string fileName, string arguments, bool useShellExecute)
        {
            return new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = useShellExecute
            };
        }

        public FindAssociatedExecutableResult FindAssociatedExecutable(string documentPath)
        {
            string extension = PathHelper.GetExtension(documentPath);

            uint pcchOut = 0;
            // The first call passes a null buffer to learn the needed length in pcchOut. Any
            // result other than AssociationFailure ends the lookup with no executable.
            if (AssocQueryString(0, AssocStringType.Executable, extension, null, null, ref pcchOut) != AssociationFailure)
            {
                return new FindAssociatedExecutableResult(null, false);
            }

            // The buffer is sized from pcchOut of the first call and filled by the second; only a
            // result of AssociationSuccess counts as found.
            var buffer = new StringBuilder((int) pcchOut);
            bool success = AssocQueryString(0, AssocStringType.Executable, extension, null, buffer, ref pcchOut) == AssociationSuccess;
            return new FindAssociatedExecutableResult(success ? buffer.ToString() : null, success);
        }
    }
}
