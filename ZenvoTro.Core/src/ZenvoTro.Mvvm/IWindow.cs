namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// A window of the application.
    /// </summary>
    public interface IWindow
    {
        object DataContext { get; }

        bool IsClosed { get; }

        void Show();

        bool Activate();

        void Close();
    }
}
