/*
 * Standard icon kinds: error, question, warning, information, or None as the default.
 */
namespace ZenvoTro.Core
{
    public enum IconType
    {
        None,
        Error,
        Question,
        Warning,
        Information
    }
}
