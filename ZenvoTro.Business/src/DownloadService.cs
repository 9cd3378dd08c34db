using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Data;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.IO;
using ZenvoTro.Util.Unity;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Business
{
	/// <summary>
	/// Downloads into a hidden "&lt;name&gt;.part" file beside the target and resumes from that
	/// file's current length. The target is renamed to or replaced only after the transfer
	/// completes.
	/// </summary>
	public class DownloadService : IDownloadService
	{
		public const String PartFileSuffix = ".part";
		public const LocalFileAttributes PartFileAttributes = LocalFileAttributes.Hidden;

		/// <summary>
		/// If set to something other than <see cref="ResumptionInfoCleanupStrategy.Disabled"/>,
		/// the service will attempt to remove old download resumption info.
		/// </summary>
		public ResumptionInfoCleanupStrategy CleanupStrategy { get; }

		/// <summary>
		/// Determines how often <see cref="DownloadInfo"/> resumption info will be removed from storage.
		/// </summary>
		private readonly TimeSpan _cleanupFrequency = TimeSpan.FromHours(1);
		/// <summary>
		/// When was the database last cleaned up.
		/// </summary>
		private DateTimeOffset _lastCleanup = DateTimeOffset.MinValue;

		private readonly IFileSystemProvider _fileSystemProvider;
		private readonly IRemoteItemService _remoteItemService;
		private readonly IResumeDatabaseFactory _resumeDatabaseFactory;
		private readonly ITimeService _timeService;
		private readonly IAlternativeNameProvider _alternativeNameProvider;
		private readonly ILogger _logger;

		public DownloadService(IFileSystemProvider fileSystemProvider, IRemoteItemService remoteItemService,
			IResumeDatabaseFactory resumeDatabaseFactory, ITimeService timeService,
			IAlternativeNameProvider alternativeNameProvider, ILoggerFactory loggerFactory,
			OptionalDependency<ResumptionInfoCleanupStrategy> cleanupStrategy)
		{
			_fileSystemProvider = fileSystemProvider;
			_remoteItemService = remoteItemService;
			_resumeDatabaseFactory = resumeDatabaseFactory;
			_timeService = timeService;
			_alternativeNameProvider = alternativeNameProvider;
			_logger = loggerFactory.CreateLogger<DownloadService>();
			// With no configured strategy, the most recent KeepMaxCountDefault resumption entries
			// are kept.
			CleanupStrategy = cleanupStrategy.GetDependencyOrDefault() ?? ResumptionInfoCleanupStrategy.KeepMostRecents(ResumptionInfoCleanupStrategy.KeepMaxCountDefault);
		}

		/// <inheritdoc />
		public async Task<ILocalFile> DownloadItemAsync(ItemInfo item, ILocalFile targetFile, String resumeKey, IProgress<TransferProgress> progress,
			PathCollisionPolicy pathCollisionPolicy, CancellationToken cancellationToken)
		{
			// Create some context to be used in the potential log entries
			Func<String> createContextLogMessage = () => $"(Key: '{resumeKey}', Item: '{item}' ('{targetFile?.Path ?? "?"}'))";

			// Get the download information
			DownloadInfo downloadInfo = await InitializeDownloadInfoAsync(resumeKey);

			// Get target .part file
			ILocalFile partFile = await GetPartFileAsync(targetFile);

			// Call create folder recursively to be sure it's created
			await CreateIfNotExistsAsync(await targetFile.GetParentAsync());

			// If parent folder still not exists, create it
			// Note : in some cases folder.Create() is not able to create folder recursively
			await CreateIfNotExistsAsync(await partFile.GetParentAsync());

			// Create empty part file
			await CreatePartFileIfNotExistsAsync(partFile);

			// Only TransferInterruptedException restarts the loop. No retry limit is set here, so
			// retries continue until cancellation or another exception.
			while (true)
			{
				// Only loop on Transfer interruped exception
				cancellationToken.ThrowIfCancellationRequested();

				try
				{
					// Open the file, allowing to continue the download
					using (Stream pStream = await partFile.OpenWriteAsync())
					{
						// Seek to the end, so we resume downloading if there are already
						// any bytes downloaed in this file.
						long offset = pStream.Seek(0, SeekOrigin.End);

						// Start downloading if there is something left to pull
						if (item.IsDirectory)
							await _remoteItemService.DownloadDirectoryAsync(item, pStream, progress, cancellationToken);
						else
							await _remoteItemService.DownloadFileAsync(item, pStream, (offset, downloadInfo.ETag), progress,
								async (newETag) => await InitializeDownloadInfoAsync(resumeKey, newETag), cancellationToken);

					}

					// Download complete, replace target file
					ILocalFile finalFile = await ReplaceTargetWithCompletedPartAsync(partFile, targetFile, pathCollisionPolicy);
					// The local copy takes the remote item's modification time.
					finalFile.ModificationDateUtc = item.ModificationDateUtc;

					// Transfer complete, remove resumable state.
					await RemoveDownloadInfoAsync(resumeKey);

					return finalFile;
				}
				catch (OperationCanceledException)
				{
					_logger.Info().WithMessage($"Download canceled. {createContextLogMessage()}").Log();
					// Do not remove any artifacts so the user might resume the download later
					throw;
				}
				catch (TransferInterruptedException ex)
				{
					// Continue with while next loop
					_logger.Error().WithMessage($"Download interrupted, trying to resume. {createContextLogMessage()}").WithException(ex).Log();
					continue;
				}
				catch (Exception ex)
				{
					_logger.Error().WithException(ex).WithMessage($"Error during download. {createContextLogMessage()}").Log();
					// Do not remove any artifacts so the user might resume the download later
					throw;
				}
			}
		}

		/// <summary>
		/// Every call refreshes LastSeenUtc, so recency-based cleanup keeps active downloads. A
		/// null eTag keeps the stored ETag.
		/// </summary>
		internal async Task<DownloadInfo> InitializeDownloadInfoAsync(String resumeKey, String eTag = null)
		{
			// Update resumption infos
			IResumeDatabase db = await _resumeDatabaseFactory.GetDatabaseAsync();
			DownloadInfo downloadInfo = await db.DownloadInfo.GetByKeyAsync(resumeKey) ?? new DownloadInfo { Key = resumeKey };
			if (eTag != null)
				downloadInfo.ETag = eTag;
			downloadInfo.LastSeenUtc = _timeService.UtcNow;
			await db.DownloadInfo.AddOrUpdateAsync(downloadInfo);

			DateTimeOffset currentTime = _timeService.Now;
			// Cleanup runs at most once per hour per instance. _lastCleanup starts at MinValue, so
			// the first call always cleans up. Now and UtcNow are both DateTimeOffset, so the
			// subtraction compares instants.
			if (currentTime - _lastCleanup > _cleanupFrequency)
			{
				await db.DownloadInfo.CleanupAsync(CleanupStrategy);
				_lastCleanup = _timeService.Now;
			}

			return downloadInfo;
		}

		private async Task RemoveDownloadInfoAsync(String resumeKey)
		{
			IResumeDatabase db = await _resumeDatabaseFactory.GetDatabaseAsync();
			await db.DownloadInfo.RemoveAsync(resumeKey);
		}

		/// <inheritdoc />
		public async Task CleanupAfterCancellationAsync(String resumeKey, ILocalFile targetFile)
		{
			// Delete the partially downloaded file
			ILocalFile partFile = await GetPartFileAsync(targetFile);
			if (await partFile.ExistsAsync())
				await partFile.DeleteAsync();

			// Remove resumable state
			await RemoveDownloadInfoAsync(resumeKey);
		}

		internal static async Task<ILocalFile> GetPartFileAsync(ILocalFile targetFile)
		{
			// For example, "report.pdf" gets "report.pdf.part" in the same folder.
			String fileName = PathHelper.GetFileName(targetFile.Path);
			String partFileName = fileName + PartFileSuffix;

			return await (await targetFile.GetParentAsync()).GetFileAsync(partFileName);
		}

		private async Task CreatePartFileIfNotExistsAsync(ILocalFile partFile)
		{
			// OpenOrCreate followed by dispose leaves an existing part file's bytes untouched,
			// which keeps earlier progress. A new file is created Hidden.
			using (var file = await partFile.OpenAsync(LocalFileMode.OpenOrCreate, LocalFileAccess.Write, LocalFileShare.None, PartFileAttributes))
			{ }
		}

		private async Task<ILocalFile> ReplaceTargetWithCompletedPartAsync(ILocalFile partFile, ILocalFile targetFile, PathCollisionPolicy pathCollisionPolicy)
		{
			switch (pathCollisionPolicy)
			{
				case PathCollisionPolicy.Suffix:
					// Retries until a rename to a free alternative name succeeds.
					// AlreadyExistsException means the name was taken between the lookup and the
					// rename.
					while (true)
					{
						try
						{
							String newName = PathHelper.GetFileName(await _alternativeNameProvider.FindAlternativePathAsync(targetFile, false));
							await partFile.RenameAsync(newName);

							// Clears only the Hidden flag and keeps the other attributes.
							partFile.Attributes = partFile.Attributes & ~PartFileAttributes;
							return partFile;
						}
						catch (AlreadyExistsException)
						{
						}
					}
				case PathCollisionPolicy.Overwrite:
					// A directory at the target path is rejected rather than overwritten.
					if (await (await _fileSystemProvider.GetFolderAsync(targetFile.Path)).ExistsAsync())
						throw new CannotReplaceDirectoryException("The path collision policy is set to overwrite, but the target is an existing directory that cannot be overwritten!");

					if (await targetFile.ExistsAsync())
					{
						// The existing target receives the part content, and the target object is
						// returned.
						await targetFile.ReplaceWithAsync(partFile);
						return targetFile;
					}
					else
					{
						// Rename and remove the part attributes
						await partFile.RenameAsync(targetFile.Name);

						partFile.Attributes = partFile.Attributes & ~PartFileAttributes;
						return partFile;
					}
				default:
					throw new NotSupportedException($"Unknown {nameof(PathCollisionPolicy)}: {pathCollisionPolicy}.");
			}
		}

		private static async Task CreateIfNotExistsAsync(ILocalFolder folder)
		{
			if (!await folder.ExistsAsync())
				await folder.CreateAsync();
		}
	}
}
