namespace ZenvoTro.Util
{
    /// <summary>
    /// Tells the size of the screen area that spans all monitors.
    /// </summary>
    public interface IScreenResolutionProvider
    {
        (int Width, int Height) GetVirtualScreenResolution();
    }
}
