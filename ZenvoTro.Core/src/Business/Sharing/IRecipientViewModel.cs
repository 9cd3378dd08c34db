/*
 * View-model contract for one share recipient: id, mail, selection state and five editable right
 * flags (upload, download, modify, delete, share), plus building a ShareRecipient for a given
 * sharing type.
 */
using ZenvoTro.Core.Business;

namespace ZenvoTro.Core.Business.Sharing
{
    public interface IRecipientViewModel
    {
        string Id { get; }

        string Mail { get; }

        bool IsSelected { get; set; }

        ShareRecipient GetRecipient(SharingType sharingType);

        bool UploadRight { get; set; }

        bool DownloadRight { get; set; }

        bool ModifyRight { get; set; }

        bool DeleteRight { get; set; }

        bool ShareRight { get; set; }
    }
}
