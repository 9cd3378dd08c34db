/*
 * Holds a single tag string stored under the FolderModification name.
 */
namespace ZenvoTro.Core.Communication
{
    public class LastEventTags
    {
        public string FolderModification { get; set; }
    }
}
