/*
 * Watermark options: whether the user may turn the watermark off.
 */
namespace ZenvoTro.Core.Business.Sharing
{
    public class WatermarkConfigurationOptions
    {
        public bool CanUserDisableWatermark { get; set; }
    }
}
