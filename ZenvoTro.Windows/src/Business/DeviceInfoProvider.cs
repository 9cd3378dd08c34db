/*
 * Collects identity and platform facts about this Windows machine. InitializeAsync fills every
 * public property once, and the properties stay null until it has run. The device id is the first
 * hardware id that WMI reports. If there is none, it is an id stored in DeviceSettings, and
 * failing that a new GUID that is saved through the settings provider. Windows version data comes
 * from RtlGetVersion in ntdll and is cached in a nested static class. The .NET release key comes
 * from the registry and the Office license names from WMI, and these fall back to 0 and null when
 * reading fails.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Win32;
using NString;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util;

namespace ZenvoTro.Windows.Business
{
    public class DeviceInfoProvider : IDeviceInfoProvider
    {
        private static readonly ILogger Logger = Core.Logging.Logger.ForType<DeviceInfoProvider>();
        /// <summary>
        /// Source and store of the generated device id, used when no hardware id is found.
        /// </summary>
        private readonly ISettingsProvider _settingsProvider;

        public DeviceInfoProvider(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public async Task InitializeAsync()
        {
            // Task.Run unwraps the async lambda, so the WMI queries and any retry delays run off
            // the caller's thread, and DeviceId receives the string itself.
            DeviceId = await Task.Run(() => GetDeviceIdAsync());
            DeviceName = Environment.MachineName;
            DeviceType = "computer";

            OperatingSystem = "Windows";

            // Read through RtlGetVersion rather than Environment.OSVersion; both values are cached
            // after the first call.
            OSVersion = TruthfulEnvironment.GetWindowsVersionString();
            OSVersionNumber = TruthfulEnvironment.GetWindowsVersionNumber();

            // Stored as text, where "0" means the key or value was missing or could not be read.
            DotNetReleaseKey = GetDotNet45PlusVersionReleaseNumber().ToString();

            // Null when the WMI query failed; an empty string when no product matched.
            OfficeLicenseNames = await Task.Run(() => GetOfficeLicenseNameOrDefault());
        }

        public string DeviceId { get; private set; }
        public string DeviceName { get; private set; }
        public string DeviceType { get; private set; }

        public string OperatingSystem { get; private set; }
        public string OSVersion { get; private set; }
        public Version OSVersionNumber { get; private set; }

        public string DotNetReleaseKey { get; private set; }
        public string OfficeLicenseNames { get; private set; }

        /// <summary>
        /// The volatile statics act as a lazy cache without a lock. Two threads may both compute a
        /// value, but they store equal results, so the race only costs a repeated native call.
        /// </summary>
        private static class TruthfulEnvironment
        {
            private static volatile string _windowsVersionString;
            private static volatile Version _windowsVersionNumber;

            [DllImport("ntdll.dll")]
            private static extern int RtlGetVersion(ref OSVERSIONINFOEX lpVersionInformation);

            public static string GetWindowsVersionString()
            {
                if (_windowsVersionString == null)
                {
                    var info = new OSVERSIONINFOEX();
                    info.OSVersionInfoSize = Marshal.SizeOf(info);
                    // The return code is ignored here; GetWindowsVersionNumber, called next,
                    // checks it and throws on failure.
                    RtlGetVersion(ref info);
                    Version version = GetWindowsVersionNumber();
                    var operatingSystem = new OperatingSystem(PlatformID.Win32NT, version);
                    // Example: version 10.0.19045.0 with an empty CSDVersion yields "Microsoft
                    // Windows NT 10.0.19045.0". A non-empty service pack string is appended after
                    // a space.
                    _windowsVersionString = string.IsNullOrEmpty(info.CSDVersion) ? operatingSystem.VersionString : operatingSystem.VersionString + " " + info.CSDVersion;
                }
                return _windowsVersionString;
            }

            public static Version GetWindowsVersionNumber()
            {
                if (_windowsVersionNumber == null)
                {
                    var info = new OSVERSIONINFOEX();
                    // The native call needs the size field set to the struct size before it runs.
                    info.OSVersionInfoSize = Marshal.SizeOf(info);
                    if (RtlGetVersion(ref info) != 0)
                        throw new InvalidOperationException("InvalidOperation_RtlGetVersion");
                    // The revision packs the service pack, with the major number in the high 16
                    // bits and the minor in the low 16. Example: service pack 1.0 gives 1 << 16 |
                    // 0 = 65536.
                    _windowsVersionNumber = new Version(
                        info.MajorVersion,
                        info.MinorVersion,
                        info.BuildNumber,
                        (info.ServicePackMajor << 16) | (info.ServicePackMinor));
                }
                return _windowsVersionNumber;
            }

            /// <summary>
            /// Managed mirror of the native OSVERSIONINFOEX. The field order, the types and the
            /// 128-character inline CSDVersion must match the native layout so the marshaller
            /// copies values into the right fields.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private struct OSVERSIONINFOEX
            {
                internal int OSVersionInfoSize;

                internal int MajorVersion;
                internal int MinorVersion;
                internal int BuildNumber;
                internal int PlatformId;

                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                internal string CSDVersion;

                internal ushort ServicePackMajor;
                internal ushort ServicePackMinor;

                internal short SuiteMask;

                internal byte ProductType;

                internal byte Reserved;
            }
        }

        private static int GetDotNet45PlusVersionReleaseNumber()
        {
            // https://msdn.microsoft.com/en-us/library/hh925568.aspx
            try
            {
                // Opens the 32-bit registry view explicitly, so the same key is read whether the
                // process is 32- or 64-bit.
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)) 
                using(RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    // A missing key or value gives 0. A value that is not a DWORD makes the cast
                    // throw, and the catch below also turns that into 0.
                    if (key != null && key.GetValue("Release") != null)
                        return (int)key.GetValue("Release");
                    else
                        return 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning().WithMessage("Could not determine .NET version.").WithException(ex).Log();
                return 0;
            }
        }

        private static string GetOfficeLicenseNameOrDefault()
        {
            string licenseClass;
            if (Environment.OSVersion.Version < new Version(6, 2))
            {
                // Windows 7 or less
                licenseClass = "OfficeSoftwareProtectionProduct";
            }
            else
            {
                // Windows 8 or higher
                licenseClass = "SoftwareLicensingProduct";
            }

            // Only products with this ApplicationID and a non-empty partial product key match, so
            // entries without a product key are left out.
            string query = $@"SELECT Name FROM {licenseClass} where ApplicationID=""0ff1ce15-a989-479d-af46-f275c6370663"" AND PartialProductKey <> NULL AND PartialProductKey <> """"";
            try
            {
                // A product whose Name is null is reported as the text "Null". Names are joined
                // with '|', so two matches A and B give "A|B".
                IReadOnlyCollection<string> result = WmiHelper.QueryWmi(query, x => x.Properties["Name"].Value?.ToString() ?? "Null");
                return string.Join("|", result);
            }
            catch (Exception e)
            {
                Logger.Warning().WithException(e).WithMessage("Error while querying WMI for Office license names.").Log();
                return null;
            }
        }

        /// <summary>
        /// Only the cancelled-call COM error is retried. Because tries starts at 5, there are at
        /// most six attempts, 5 seconds apart. Any other COM error, or the sixth failure, is logged
        /// at error level and passed to Rethrow.
        /// </summary>
        private async Task<string> GetDeviceIdAsync()
        {
            const int interval = 5; // seconds
            int tries = 5;

            while (true)
            {
                try
                {
                    // GetHardwareIds is lazy, so SkipWhile and FirstOrDefault stop querying WMI at
                    // the first non-null entry, and later sources are read only when earlier ones
                    // give nothing.
                    WMIFieldInstance deviceData = GetHardwareIds().SkipWhile(t => t == null).FirstOrDefault();

                    if (deviceData != null)
                    {
                        Logger.Info().WithMessage("Using device id from {0}.{1}: {2}", deviceData.WmiClass, deviceData.Property, deviceData.Value).Log();
                        return deviceData.Value;
                    }

                    // Need to generate a random id
                    DeviceSettings settings = _settingsProvider.GetSettings<DeviceSettings>();
                    string deviceId = settings.Id;

                    // A previously generated id is reused, so the device keeps the same id across
                    // runs when no hardware id exists.
                    if (!deviceId.IsNullOrEmpty())
                    {
                        Logger.Info().WithMessage("Using generated device id from settings: {0}", deviceId).Log();
                        return deviceId;
                    }

                    deviceId = Guid.NewGuid().ToString();
                    Logger.Info().WithMessage("No device id found, generating a new one: {0}", deviceId).Log();
                    settings.Id = deviceId;

                    // The new id must be persisted before returning, or the next start would
                    // generate a different one.
                    await _settingsProvider.SaveAsync();

                    return deviceId;
                }
                catch (COMException e)
                {
                    // ErrorCode is RPC_E_CALL_CANCELED (80010002).
                    // http://stackoverflow.com/questions/1078106/c-sharp-managementobjectcollection-occasionally-throws-an-exception-with-hresul
                    if (e.ErrorCode == unchecked ((int)0x80010002) && tries > 0)
                    {
                        Logger.Debug().WithException(e).WithMessage("Error during WMI call; ErrorCode is RPC_E_CALL_CANCELLED (80010002)").Log();
                        Logger.Debug().WithMessage("Trying again in 5 seconds").Log();

                        tries--;

                        await Task.Delay(interval * 1000);
                    }
                    else
                    {
                        Logger.Error().WithException(e).WithMessage("Error during WMI call; ErrorCode is {0} ({0:X8})", e.ErrorCode).Log();
                        e.Rethrow();
                    }
                }
            }
        }

        /// <summary>
        /// Hardware id sources in priority order. Entries may be null, and the caller skips those.
        /// </summary>
        private static IEnumerable<WMIFieldInstance> GetHardwareIds()
        {
            yield return
                WmiHelper.GetWmiFieldOrDefault("Win32_ComputerSystemProduct",
                    "UUID"
                );

            yield return
                WmiHelper.GetWmiFieldOrDefault("Win32_BaseBoard",
                    "SerialNumber"
                );

            yield return
                WmiHelper.GetWmiFieldOrDefault("Win32_Processor",
                    "ProcessorId"
                );

            yield return
                WmiHelper.GetWmiFieldOrDefault("Win32_DiskDrive",
                    "SerialNumber"
                );
        }
    }
}
