/*
 * Maps a file name to a FileKind. The injected resolver turns the name's extension into a MIME
 * type, and that type is matched against an ordered table of wildcard patterns. GetFileKind reads
 * the static Entries table, which every instance shares and which nothing here modifies after
 * initialization. A name that is blank, has no known MIME type or matches no pattern falls back to
 * FileKind.File.
 */
using System.Collections.Generic;
using System.Linq;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Util.IO;
using NString;

// ReSharper disable ArrangeObjectCreationWhenTypeNotEvident

namespace ZenvoTro.Business
{
    public class FileKindResolver : IFileKindResolver
    {
        private readonly IMimeTypeResolver _mimeTypeResolver;

        public FileKindResolver(IMimeTypeResolver mimeTypeResolver)
        {
            _mimeTypeResolver = mimeTypeResolver;
        }

        public FileKind GetFileKind(string fileName)
        {
            FileKindEntry entry = null;
            // Null, empty or whitespace names skip the lookup and leave entry null, which the
            // final fallback turns into File.
            if (!fileName.IsNullOrWhiteSpace())
            {
                string extension = PathHelper.UncheckedGetExtension(fileName);
                string mimeType = _mimeTypeResolver.GetMimeTypeForExtension(extension);
                // A null MIME type means the resolver knows no type for the extension, so no
                // pattern is tried.
                entry = mimeType != null
                    ? Entries.FirstOrDefault(e => mimeType.MatchesWildcard(e.MimeTypePattern))
                    : null;
            }
            // Both a skipped lookup and a miss across the whole table give FileKind.File.
            return entry?.Kind ?? FileKind.File;
        }

        /// <summary>
        /// Folders are not derived from any name; callers get this fixed kind directly.
        /// </summary>
        public FileKind Folder => FileKind.Folder;


        /// <summary>
        /// Pairs one wildcard MIME pattern with the kind it maps to; both values are fixed at
        /// construction.
        /// </summary>
        private class FileKindEntry
        {
            public FileKindEntry(string mimeTypePattern, FileKind kind)
            {
                MimeTypePattern = mimeTypePattern;
                Kind = kind;
            }

            public string MimeTypePattern { get; }
            public FileKind Kind { get; }
        }

        private static readonly IList<FileKindEntry> Entries = new[]
        {
            new FileKindEntry("image/*", FileKind.Image),
            new FileKindEntry("video/*", FileKind.Video),
            new FileKindEntry("audio/*", FileKind.Audio),
            new FileKindEntry("application/vnd.oasis.opendocument.spreadsheet*", FileKind.Spreadsheet),
            new FileKindEntry("application/vnd.openxmlformats-officedocument.spreadsheetml.*", FileKind.MSExcel),
            new FileKindEntry("application/vnd.ms-excel*", FileKind.MSExcel),
            new FileKindEntry("application/vnd.oasis.opendocument.presentation*", FileKind.Presentation),
            new FileKindEntry("application/vnd.openxmlformats-officedocument.presentationml.*",
                FileKind.MSPowerPoint),
            new FileKindEntry("application/vnd.ms-powerpoint*", FileKind.MSPowerPoint),
            new FileKindEntry("*/rtf", FileKind.Text),
            new FileKindEntry("text/plain", FileKind.Text),
            new FileKindEntry("application/vnd.oasis.opendocument.text*", FileKind.Text),
            new FileKindEntry("application/vnd.openxmlformats-officedocument.wordprocessingml.*", FileKind.MSWord),
            new FileKindEntry("application/msword", FileKind.MSWord),
            new FileKindEntry("application/vnd.ms-word*", FileKind.MSWord),
            new FileKindEntry("text/html", FileKind.Html),
            new FileKindEntry("application/pdf", FileKind.Pdf),
            new FileKindEntry("application/x-msdownload", FileKind.Binary),
            new FileKindEntry("application/octet-stream", FileKind.Binary),
            new FileKindEntry("application/zip", FileKind.Archive),
            new FileKindEntry("application/x-zip-compressed", FileKind.Archive),
            new FileKindEntry("application/x-gzip", FileKind.Archive),
            new FileKindEntry("application/x-compress", FileKind.Archive),
            new FileKindEntry("application/x-gtar", FileKind.Archive),
            new FileKindEntry("application/x-tar", FileKind.Archive),
            new FileKindEntry("application/vnd.ms-outlook", FileKind.Message),
            new FileKindEntry("message/rfc822", FileKind.Message)
        };
    }
}
