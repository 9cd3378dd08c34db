/*
 * Turns each TransferProgress report into a ratio and raises ProgressChanged with it.
 */
using System;

namespace ZenvoTro.Core.Communication
{
    public abstract class TransferProgressBase : IProgress<TransferProgress>
    {
        private double _currentProgress;

        public event EventHandler<double> ProgressChanged;

        public double CurrentProgress
        {
            get => _currentProgress;
            // Each assignment raises the event, even when the value has not changed.
            private set
            {
                _currentProgress = value;
                ProgressChanged?.Invoke(this, value);
            }
        }

        public void Report(TransferProgress progress)
        {
            // For example, 250 of 1000 bytes gives 0.25; an unknown total gives 0.
            CurrentProgress = progress.Ratio;
        }
    }
}
