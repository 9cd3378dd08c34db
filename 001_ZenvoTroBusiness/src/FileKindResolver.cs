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
            if (!fileName.IsNullOrWhiteSpace())
            {
                string extension = PathHelper.UncheckedGetExtension(fileName);
                string mimeType = _mimeTypeResolver.GetMimeTypeForExtension(extension);
                entry = mimeType != null
                    ? Entries.FirstOrDefault(e => mimeType.MatchesWildcard(e.MimeTypePattern))
                    : null;
            }
            return entry?.Kind ?? FileKind.Undefined;
        }

        public FileKind Folder => FileKind.Folder;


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
            new FileKindEntry("application/vnd.oasis.opendocument.spreadsheet*", FileKind.CalcDocument),
            new FileKindEntry("application/vnd.openxmlformats-officedocument.spreadsheetml.*", FileKind.ExcelDocument),
            new FileKindEntry("application/vnd.ms-excel*", FileKind.ExcelDocument),
            new FileKindEntry("application/vnd.oasis.opendocument.presentation*", FileKind.ImpressDocument),
            new FileKindEntry("application/vnd.openxmlformats-officedocument.presentationml.*",
                FileKind.PowerPointDocument),
            new FileKindEntry("application/vnd.ms-powerpoint*", FileKind.PowerPointDocument),
            new FileKindEntry("*/rtf", FileKind.WriterDocument),
            new FileKindEntry("text/plain", FileKind.WriterDocument),
            new FileKindEntry("application/vnd.oasis.opendocument.text*", FileKind.WriterDocument),
            new FileKindEntry("application/vnd.openxmlformats-officedocument.wordprocessingml.*", FileKind.WordDocument),
            new FileKindEntry("application/msword", FileKind.WordDocument),
            new FileKindEntry("application/vnd.ms-word*", FileKind.WordDocument),
            new FileKindEntry("text/html", FileKind.Web),
            new FileKindEntry("application/pdf", FileKind.Pdf),
            new FileKindEntry("application/x-msdownload", FileKind.Executable),
            new FileKindEntry("application/octet-stream", FileKind.Executable),
            new FileKindEntry("application/zip", FileKind.Archive),
            new FileKindEntry("application/x-zip-compressed", FileKind.Archive),
            new FileKindEntry("application/x-gzip", FileKind.Archive),
            new FileKindEntry("application/x-compress", FileKind.Archive),
            new FileKindEntry("application/x-gtar", FileKind.Archive),
            new FileKindEntry("application/x-tar", FileKind.Archive),
            new FileKindEntry("application/vnd.ms-outlook", FileKind.Email),
            new FileKindEntry("message/rfc822", FileKind.Email)
        };
    }
}
