/*
 * Contract for writing setup progress and error messages as text.
 */
namespace ZenvoTro.SetupActions
{
    public interface ISetupActionsLogger
    {
        void Log(string log);
    }
}
