/*
 * Base contract for business services: a single call that initializes their default context.
 */
namespace ZenvoTro.Core.Communication
{
    public interface IBusinessCommunicationService
    {
        void InitializeDefaultContext();
    }
}
