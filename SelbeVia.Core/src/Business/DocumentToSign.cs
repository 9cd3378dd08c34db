/*
 * Describes a local file queued for signing. The constructor fixes the path and format, derives
 * Name and leaves Content and LocalDocumentId unset.
 */
using System.IO;

namespace SelbeVia.Core.Business
{
    public class DocumentToSign
    {
        public DocumentToSign(string filePath, SignType kind = SignType.PAdES, DocumentError error = DocumentError.None, string signedDocumentLocalDirectory = "")
        {
            FilePath = filePath;
            // Path.GetFileName keeps only the last segment: "C:\docs\a.pdf" gives "a.pdf"; Name
            // stays settable afterwards.
            Name = Path.GetFileName(FilePath);
            Kind = kind;
            Error = error;
            SignedDocumentLocalDirectory = signedDocumentLocalDirectory;
        }

        public string FilePath { get; }
        public string Name { get; set; }
        public SignType Kind { get; }
        public string Content { get; set; }
        public string LocalDocumentId { get; set; }
        public DocumentError Error { get; set; }
        public string SignedDocumentLocalDirectory { get; set; }
    }
}
