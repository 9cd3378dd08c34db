/*
 * Describes one of two cleanup rules, chosen through the static factories because the constructor
 * is private. One rule keeps a maximum count of recent entries; the other removes entries older
 * than a time span measured from a time service's clock.
 */
using System;

namespace ZenvoTro.Core.Data
{
    public class ResumptionInfoCleanupStrategy
    {
        public const int KeepMaxCountDefault = 10000;

        private ITimeService _timeService;
        private TimeSpan? _removeOlderThan;

        public int? KeepMostRecentCount { get; private set; }

        /// <summary>
        /// Null unless the strategy was built by RemoveOlderThan. The value is recomputed on every
        /// read, so with a 30-day span it yields the current UTC time minus 30 days.
        /// </summary>
        public DateTime? RemoveOlderThanDateUtc
        {
            get
            {
                if (!_removeOlderThan.HasValue
                    || _timeService == null)
                {
                    return null;
                }

                return _timeService.UtcNow - _removeOlderThan;
            }
        }

        private ResumptionInfoCleanupStrategy() { }

        public static ResumptionInfoCleanupStrategy KeepMostRecents(int keepMaxCount = KeepMaxCountDefault) =>
            new ResumptionInfoCleanupStrategy { KeepMostRecentCount = keepMaxCount };

        public static ResumptionInfoCleanupStrategy RemoveOlderThan(TimeSpan removeOlderThan, ITimeService timeService) =>
            new ResumptionInfoCleanupStrategy { _removeOlderThan = removeOlderThan, _timeService = timeService };
    }
}
