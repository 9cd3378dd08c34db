/*
 * Describes the running device: id, name and type, operating system name and version as text and
 * as a number, a .NET release key, and Office license names, with an async initialization call.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Version = System.Version;

namespace ZenvoTro.Core.Communication
{
    public interface IDeviceInfoProvider
    {
        Task InitializeAsync();

        string DeviceId { get; }

        [SuppressMessage("Minor Code Smell", "S4002:Made types \"sealed\" to improve their performance", Justification = "Needed in Loki")]
        string DeviceName { get; }

        [SuppressMessage("Minor Code Smell", "S4002:Made types \"sealed\" to improve their performance", Justification = "Needed in Loki")]
        string DeviceType { get; }

        string OperatingSystem { get; }

        string OSVersion { get; }

        /// <summary>
        /// Version here is System.Version, aliased by the using directive at the top.
        /// </summary>
        Version OSVersionNumber { get; }

        string DotNetReleaseKey { get; }

        string OfficeLicenseNames { get; }
    }
}
