namespace ZenvoTro.Core.Communication
{
    /// <summary>
    ///   Information about transfer progression (upload or download).
    /// </summary>
    public struct TransferProgress
    {
        private readonly long _transferredBytes;
        private readonly long? _totalBytes;

        public TransferProgress(long transferred, long? total)
        {
            _transferredBytes = transferred;
            // Zero or negative totals are treated as unknown, which keeps Ratio from dividing by
            // zero.
            _totalBytes = total <= 0 ? null : total;
        }


        /// <summary>
        ///   Amount of bytes transferred.
        /// </summary>
        public long Transferred => _transferredBytes;

        /// <summary>
        ///   Total amount of bytes to be transferred (if available).
        /// </summary>
        public long? Total => _totalBytes;

        /// <summary>
        ///   Percentage of the total bytes transferred (if known).
        /// </summary>
        public double Ratio => Total == null ? 0 : (double)Transferred / Total.Value;

        /// <inheritdoc />
        public override string ToString()
        {
            // Output is culture-formatted percent when the total is known. Otherwise it reads like
            // "50/??".
            return Total == null ? $"{Transferred}/??" : Ratio.ToString("P");
        }
    }
}
