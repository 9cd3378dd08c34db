/*
 * File categories, with File as the zero default and separate entries for Microsoft Office formats
 * and folders.
 */
namespace ZenvoTro.Core
{
    public enum FileKind
    {
        File,

        Image,

        Video,

        Audio,

        Spreadsheet,

        MSExcel,

        Presentation,

        MSPowerPoint,

        Text,

        MSWord,

        Html,

        Pdf,

        Binary,

        Archive,

        Folder,

        Message
    }
}
