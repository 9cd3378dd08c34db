/*
 * Adds an IsCritical flag to the EasyApplication description.
 */
namespace ZenvoTro.Core.Business
{
    public class UpdateInfo : EasyApplication
    {
        public bool IsCritical { get; set; }
    }
}
