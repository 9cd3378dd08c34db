namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// The registered <see cref="IMessenger"/>.
    /// </summary>
    public class Messenger : IMessenger
    {
    }
}
