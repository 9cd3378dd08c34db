namespace ZenvoTro.CommonUI.Dialogs
{
    /// <summary>
    /// A <see cref="DialogWindow"/> in the application's Fluent look: the application styles it by its type.
    /// </summary>
    public class FluentDialogWindow : DialogWindow
    {
    }
}
