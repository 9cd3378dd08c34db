using System.Threading.Tasks;

namespace ZenvoTro.Core.Data
{
    /// <summary>
    /// Gives access to the database of transfer resumption info.
    /// </summary>
    public interface IResumeDatabaseFactory
    {
        /// <summary>
        /// Gives the resumption database; callers await it before reading or writing any info.
        /// </summary>
        Task<IResumeDatabase> GetDatabaseAsync();
    }
}
