/*
 * Checks a file's Authenticode signature through WinVerifyTrust using the generic verify action.
 * VerifyEmbeddedSignature builds a WinTrustFileInfo that holds the path in COM task memory, then a
 * WinTrustData that copies that struct into its own unmanaged block and points pFile at it; both
 * are freed in finally whatever the result. The two private classes use sequential layout and
 * mirror the native structs, so their field order and types define the memory passed to native
 * code. The enums supply the values stored in those fields, and here they select no UI,
 * whole-chain revocation checking and no state kept between calls.
 */
using System;
using System.Runtime.InteropServices;
using ZenvoTro.Core.Security;
using static ZenvoTro.Windows.Business.WinTrustWrapper.WinTrustDataProviders;
using static ZenvoTro.Windows.Business.WinTrustWrapper.WinTrustDataRevocationCheck;
using static ZenvoTro.Windows.Business.WinTrustWrapper.WinTrustDataUIChoice;
using static ZenvoTro.Windows.Business.WinTrustWrapper.WinTrustDataUIContext;
using static ZenvoTro.Windows.Business.WinTrustWrapper.WinTrustDataStateAction;
using static ZenvoTro.Windows.Business.WinTrustWrapper.WinTrustDataUnionChoice;

namespace ZenvoTro.Windows.Business
{
	// See: https://msdn.microsoft.com/en-us/library/windows/desktop/aa382365(v=vs.85).aspx

	internal static class WinTrustWrapper
	{
		/// <summary>
		/// Passed as the window handle in place of a real window; dwUIChoice is None as well.
		/// </summary>
		private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		private const string WINTRUST_ACTION_GENERIC_VERIFY_V2 = "{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}";

		[DllImport("wintrust.dll", ExactSpelling = true)]
		private static extern SignatureVerificationResult WinVerifyTrust(
			[In] IntPtr hWnd,
			[In, MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID,
			[In] WinTrustData pWVTData);

		/// <summary>
		/// Test if a file has an Authenticode signature.
		/// </summary>
		/// <remarks>For this implementation, mark of the web is not used to verify.</remarks>
		/// <returns>The result of the Authenticode verification of the file.</returns>
		public static SignatureVerificationResult VerifyEmbeddedSignature(string fileName)
		{
			var winTrustFileInfo = new WinTrustFileInfo(fileName);
			var winTrustData = new WinTrustData(winTrustFileInfo);
			try
			{
				var guidAction = new Guid(WINTRUST_ACTION_GENERIC_VERIFY_V2);
				// The native status code is returned as-is, cast to SignatureVerificationResult,
				// and a failing status throws no exception here.
				return WinVerifyTrust(INVALID_HANDLE_VALUE, guidAction, winTrustData);
			}
			finally
			{
				winTrustFileInfo.Dispose();
				winTrustData.Dispose();
			}
		}

		// ReSharper disable once UnusedMember.Local
		[StructLayout(LayoutKind.Sequential)]
		private class WinTrustFileInfo : IDisposable
		{
			/// <summary>
			/// The native side reads the struct size from this first field; its value comes from
			/// the managed layout.
			/// </summary>
			private readonly UInt32 cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
			private IntPtr pcwszFilePath;
			private IntPtr hFile = IntPtr.Zero;
			private IntPtr pgKnownSubject = IntPtr.Zero;

			public WinTrustFileInfo(string filePath, Guid? knownSubject = null)
			{
				// The pointer to the copied path is what gets marshalled, and it must stay
				// allocated until WinVerifyTrust returns.
				pcwszFilePath = Marshal.StringToCoTaskMemAuto(filePath);
				// The known-subject GUID is optional; its pointer stays zero when it is absent,
				// and Dispose frees it only when it is non-zero.
				if (knownSubject != null)
				{
					pgKnownSubject = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof (Guid)));
					Marshal.StructureToPtr(knownSubject, pgKnownSubject, true);
				}
			}

			/// <summary>
			/// Dispose and the finalizer run the same body and neither suppresses finalization, so
			/// the pointers are zeroed to make the second run free nothing (freeing a zero pointer
			/// does nothing).
			/// </summary>
			private void Dispose(bool disposing)
			{
				Marshal.FreeCoTaskMem(pcwszFilePath);
				pcwszFilePath = IntPtr.Zero;
				if (pgKnownSubject != IntPtr.Zero)
				{
					Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
					Marshal.FreeCoTaskMem(pgKnownSubject);
					pgKnownSubject = IntPtr.Zero;
				}
			}

			public void Dispose()
			{
				Dispose(true);
			}

			~WinTrustFileInfo()
			{
				Dispose(false);
			}
		}

		// ReSharper disable once UnusedMember.Local
		[StructLayout(LayoutKind.Sequential)]
		private class WinTrustData : IDisposable
		{
			private readonly UInt32 cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData));
			// ReSharper disable once NotAccessedField.Local
			private IntPtr pPolicyCallbackData = IntPtr.Zero;
			// ReSharper disable once NotAccessedField.Local
			private IntPtr pSIPClientData = IntPtr.Zero;
			private WinTrustDataUIChoice dwUIChoice = WinTrustDataUIChoice.None;
			private WinTrustDataRevocationCheck fdwRevocationChecks = WholeChain;
			/// <summary>
			/// Selects the File member of the native union, so native code reads pFile as a pointer
			/// to a WinTrustFileInfo layout.
			/// </summary>
			private WinTrustDataUnionChoice dwUnionChoice = File;
			private IntPtr pFile; // WinTrustFileInfo or WinTrustCatalogInfo
			/// <summary>
			/// With Ignore, no state handle is returned, so hWVTStateData stays zero and no Close
			/// call is needed.
			/// </summary>
			private WinTrustDataStateAction dwStateAction = WinTrustDataStateAction.Ignore;
			private IntPtr hWVTStateData = IntPtr.Zero;
			// ReSharper disable once NotAccessedField.Local
			// ReSharper disable once UnusedMember.Local
			private IntPtr pwszURLReference =  IntPtr.Zero;
			/// <summary>
			/// Chain revocation checking is always on; the constructor may OR DisableMd2AndMd4 into
			/// this.
			/// </summary>
			private WinTrustDataProviders dwProvFlags = RevocationCheckChain;
			private WinTrustDataUIContext dwUIContext = Execute;

			public WinTrustData(WinTrustFileInfo winTrustFileInfo)
			{
				// The flag is added for major version above 6, for 6.2 and later, or for 6.1 with
				// a non-empty service pack string; for example 10.0 gets it and 6.1 with an empty
				// service pack does not.
				if (Environment.OSVersion.Version.Major > 6 ||
				    (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor > 1) ||
				    (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1 && !string.IsNullOrEmpty(Environment.OSVersion.ServicePack)))
				{
					dwProvFlags |= DisableMd2AndMd4;
				}

				// StructureToPtr copies the fields, including the path pointer but not the string
				// itself, so the WinTrustFileInfo must outlive this object's use; fDeleteOld is
				// false because the block is new.
				pFile = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
				Marshal.StructureToPtr(winTrustFileInfo, pFile, false);
			}

			private void Dispose(bool disposing)
			{
				if (pFile != IntPtr.Zero)
				{
					// Runs DestroyStructure on the copy before freeing the block itself.
					Marshal.DestroyStructure(pFile, typeof(WinTrustFileInfo));
					Marshal.FreeCoTaskMem(pFile);
					pFile = IntPtr.Zero;
				}
			}

			public void Dispose()
			{
				Dispose(true);
			}

			~WinTrustData()
			{
				Dispose(false);
			}
		}

		/// <summary>
		/// Bit flags that are ORed together into dwProvFlags.
		/// </summary>
		[Flags]
		internal enum WinTrustDataProviders : uint
		{
			None = 0x00000000,
			UseIe4TrustFlag = 0x00000001,
			NoIe4ChainFlag = 0x00000002,
			NoPolicyUsageFlag = 0x00000004,
			RevocationCheckNone = 0x00000010,
			RevocationCheckEndCert = 0x00000020,
			RevocationCheckChain = 0x00000040,
			RevocationCheckChainExcludeRoot = 0x00000080,
			SaferFlag = 0x00000100,
			HashOnlyFlag = 0x00000200,
			UseDefaultOsVersionCheck = 0x00000400,
			LifetimeSigningFlag = 0x00000800,
			CacheOnlyUrlRetrieval = 0x00001000,
			DisableMd2AndMd4 = 0x00002000,
			MarkOfTheWeb = 0x00004000
		}

		internal enum WinTrustDataUIChoice : uint
		{
			All = 1,
			None = 2,
			NoBad = 3,
			NoGood = 4
		}

		internal enum WinTrustDataRevocationCheck : uint
		{
			None = 0,
			WholeChain = 1,
		}

		internal enum WinTrustDataUIContext : uint
		{
			Execute = 0,
			Install = 1
		}

		internal enum WinTrustDataStateAction : uint
		{
			Ignore = 0,
			Verify = 1,
			Close = 2,
			AutoCache = 3,
			AutoCacheFlush = 4
		}

		internal enum WinTrustDataUnionChoice : uint
		{
			// ReSharper disable once UnusedMember.Local
			File = 1,
			// ReSharper disable once UnusedMember.Local
			Catalog = 2,
			// ReSharper disable once UnusedMember.Local
			Blob = 3,
			// ReSharper disable once UnusedMember.Local
			Signer = 4,
			// ReSharper disable once UnusedMember.Local
			Certificate = 5
		}
	}
}
