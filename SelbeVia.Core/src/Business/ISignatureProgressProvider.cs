/*
 * Exposes the current progress value, step, caption and elapsed time, with an event raised when
 * progress changes.
 */
using System;

namespace SelbeVia.Core.Business
{
    public interface ISignatureProgressProvider
    {
        event EventHandler OnProgressChanged;

        int Progress { get; }
        ProgressStep ProgressStep { get; }
        string ProgressCaption { get; }
        long ElapsedTime { get; }
    }
}
