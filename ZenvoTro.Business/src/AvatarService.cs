/*
 * Resolves avatar images to local file paths, caching each one in an "avatars" folder under the
 * product's subfolder of the temp folder. Both public methods start from
 * GetAvatarLocalFileFromCacheAsync, which maps the URL to a cache file and counts it valid only if
 * it exists with a non-zero size. GetAvatarFromCacheAsync only reads that result.
 * GetAvatarFromCacheOrDownloadAsync fills an invalid or forced entry through the communication
 * service. The cache folder is resolved once and then kept in _cacheFolder.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Hash;
using NString;

namespace ZenvoTro.Business
{
	public class AvatarService : IAvatarService
	{
		private readonly ICommunicationService _communicationService;

		private readonly IFileSystemProvider    _fileSystem;
		private readonly IUrlHashProvider       _hashProvider;
		private readonly IAppInfoProvider       _appInfoProvider;
		/// <summary>
		/// Set on the first GetCacheFolderAsync call and reused afterwards, which is why it is not
		/// readonly.
		/// </summary>
		private          ILocalFolder           _cacheFolder;

		#region constructors

		public AvatarService(ICommunicationService      communicationService,
		                     IFileSystemProvider    fileSystem,
		                     IUrlHashProvider       hashProvider,
		                     IAppInfoProvider       appInfoProvider)
		{
			_communicationService = communicationService;
			_fileSystem = fileSystem;
			_hashProvider = hashProvider;
			_appInfoProvider = appInfoProvider;
		}

		#endregion

		/// <inheritdoc />
		public async Task<string> GetAvatarFromCacheAsync(string relativeAvatarUrl)
		{
			var avatarData = await GetAvatarLocalFileFromCacheAsync(relativeAvatarUrl);

			// Returns null both when the file is missing and when it is empty.
			return avatarData.IsValid ? avatarData.LocalFile.Path : null;
		}

		/// <inheritdoc />
		public async Task<string> GetAvatarFromCacheOrDownloadAsync(string relativeAvatarUrl, CancellationToken cancellationToken, bool forceDownloadAgain = false)
		{
			var cacheFileData = await GetAvatarLocalFileFromCacheAsync(relativeAvatarUrl);
			if (!cacheFileData.IsValid || forceDownloadAgain)
			{
				// Only the URL sent to the server loses its leading slashes; the cache file name
				// is hashed from the URL as given.
				var relativeUrl = relativeAvatarUrl.TrimStart('/');
				using (var fs = await cacheFileData.LocalFile.OpenWriteAsync())
				{
					// Truncates before writing so a forced download never leaves bytes of the
					// previous avatar after new, possibly shorter, content.
					fs.SetLength(0);
					try
					{
						await _communicationService.DownloadAsync(relativeUrl, fs, r =>
						{
							r.Headers.Accept.ParseAdd("image/png");
						}, progress: null, cancellationToken: cancellationToken);
					}
					catch
					{
						// An empty cache file is not valid, so the avatar is downloaded again next time
						fs.SetLength(0);
						throw;
					}
				}
			}

			// The path is returned whether or not a download ran; if the download fails, the
			// exception propagates instead.
			return cacheFileData.LocalFile.Path;
		}

		private async Task<GetCachedFileResult> GetAvatarLocalFileFromCacheAsync(string relativeAvatarUrl)
		{
			if (relativeAvatarUrl == null)
			{
				throw new ArgumentNullException(nameof(relativeAvatarUrl));
			}

			if (relativeAvatarUrl.IsNullOrWhiteSpace())
			{
				throw new ArgumentException("Value must not be empty.", nameof(relativeAvatarUrl));
			}

			var cacheFile = await GetCacheFileAsync(relativeAvatarUrl);

			var exists = await cacheFile.ExistsAsync();
			if (exists)
			{
				var size = await cacheFile.GetSizeAsync();
				// A zero-length file, as left by a failed download, counts as absent.
				exists = size > 0;
			}

			if (exists)
			{
				return new GetCachedFileResult {LocalFile = cacheFile, IsValid = true};
			}

			return new GetCachedFileResult {LocalFile = cacheFile, IsValid = false};
		}

		private async Task<ILocalFile> GetCacheFileAsync(string avatarUrl)
		{
			// The cache file is named by the URL's hash rather than by the URL itself.
			var hash        = _hashProvider.ComputeHash(avatarUrl);
			var cacheFolder = await GetCacheFolderAsync();
			// Called on every lookup, not only when the folder is first resolved.
			await cacheFolder.CreateAsync();
			return await cacheFolder.GetFileAsync(hash);
		}

		private async Task<ILocalFolder> GetCacheFolderAsync()
		{
			if (_cacheFolder != null)
			{
				return _cacheFolder;
			}

			var tempFolder   = await _fileSystem.GetTempFolderAsync();
			var appTempFolder = await tempFolder.GetFolderAsync(_appInfoProvider.ProductName);
			await appTempFolder.CreateAsync();

			var cacheFolder = await appTempFolder.GetFolderAsync("avatars");
			await cacheFolder.CreateAsync();
			_cacheFolder = cacheFolder;
			return cacheFolder;
		}

		private class GetCachedFileResult
		{
			public ILocalFile LocalFile { get; set; }
			public bool       IsValid   { get; set; }
		}
	}
}
