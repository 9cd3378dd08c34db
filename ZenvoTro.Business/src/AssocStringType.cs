/*
 * Kinds of association strings, numbered upward from Command = 1, so SupportedUriProtocols is 19
 * and Max is 20, one past it.
 */
namespace ZenvoTro.Business
{
    public enum AssocStringType
    {
        Command = 1,
        Executable,
        FriendlyDocName,
        FriendlyAppName,
        NoOpen,
        ShellNewValue,
        DDECommand,
        DDEIfExec,
        DDEApplication,
        DDETopic,
        InfoTip,
        QuickTip,
        TileInfo,
        ContentType,
        DefaultIcon,
        ShellExtension,
        DropTarget,
        DelegateExecute,
        SupportedUriProtocols,
        Max
    }
}
