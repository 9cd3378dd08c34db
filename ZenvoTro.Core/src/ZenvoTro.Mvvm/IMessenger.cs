namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Carries messages between view models. The application registers it; no view model sends a message yet.
    /// </summary>
    public interface IMessenger
    {
    }
}
