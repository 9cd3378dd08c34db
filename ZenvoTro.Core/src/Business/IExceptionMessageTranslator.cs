/*
 * Maps an exception to display text, with an optional fallback message.
 */
using System;

namespace ZenvoTro.Core.Business
{
    public interface IExceptionMessageTranslator
    {
        string GetExceptionMessage(Exception exception, string defaultMessage = null);
    }
}
