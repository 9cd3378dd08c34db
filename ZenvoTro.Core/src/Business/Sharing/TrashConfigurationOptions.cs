/*
 * Trash options: whether the user may empty the trash.
 */
namespace ZenvoTro.Core.Business.Sharing
{
    public class TrashConfigurationOptions
    {
        public bool CanEmptyTrash { get; set; }
    }
}
