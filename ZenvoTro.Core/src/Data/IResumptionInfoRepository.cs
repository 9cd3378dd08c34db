using System.Threading.Tasks;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Core.Data
{
    /// <summary>
    /// Stores resumption info by key.
    /// </summary>
    public interface IResumptionInfoRepository<T> where T : ResumptionInfoBase
    {
        /// <summary>
        /// Gets the info of a key, or <see langword="null"/> when there is none.
        /// </summary>
        Task<T> GetByKeyAsync(string key);

        /// <summary>
        /// Adds the info, or replaces the info already stored for the same key.
        /// </summary>
        Task AddOrUpdateAsync(T info);

        /// <summary>
        /// Removes the info stored under the key.
        /// </summary>
        Task RemoveAsync(string key);

        /// <summary>
        /// Removes the old info, as the strategy says.
        /// </summary>
        Task CleanupAsync(ResumptionInfoCleanupStrategy strategy);
    }
}
