using System;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Business.Sharing
{
    /// <summary>
    /// A step of a sharing, run on one item.
    /// </summary>
    public interface ISharingAction
    {
        /// <summary>
        /// The remote item the action works on.
        /// </summary>
        ItemInfo Item { get; }

        /// <summary>
        /// Tells whether the action must run; throws when it cannot.
        /// </summary>
        Task<bool> ShouldExecuteAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Runs the step, reporting its transfer through the progress callback.
        /// </summary>
        Task ExecuteAsync(IProgress<TransferProgress> progress, CancellationToken cancellationToken);
    }
}
