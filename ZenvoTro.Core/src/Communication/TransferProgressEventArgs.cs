using System;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    ///   Event arguments for
    ///   <see cref="TransferProgressAggregator.ProgressChanged" />
    ///   event.
    /// </summary>
    public class TransferProgressEventArgs : EventArgs
    {
        /// <summary>
        ///   Creates a new instance of <see cref="TransferProgressEventArgs" />.
        /// </summary>
        /// <param name="progress">Transfer progress.</param>
        public TransferProgressEventArgs(TransferProgress progress)
        {
            // The progress struct is stored as given, including a Total that may be null.
            Progress = progress;
        }

        /// <summary>
        ///   Transfer progress.
        /// </summary>
        public TransferProgress Progress { get; }
    }
}
